using UnityEngine;

using TMPro;


public static class RachelFriendshipManager
{
    public static float GetFriendStrength(float friendship_total, float friend_strength)
    {
        // Multiplies the rounded-up count back by strength, so this can exceed friendship_total:
        // 25 at strength 10 gives 30.
        return (GetNumberOfFriends(friendship_total, friend_strength) * friend_strength);
    }

    public static int GetNumberOfFriends(float friendship_total, float friend_strength)
    {
        if(friend_strength == 0)
        {
            // A zero friend_strength means no friends rather than dividing by zero.
            return 0;
        }
        // Rounds up, so a partial friend counts as a whole one: total 25 at strength 10 gives 3
        // friends.
        return(Mathf.CeilToInt(friendship_total/friend_strength));
    }

    // for splitting up damage to multiple friends, we use GetDamageDealtToFriends
    // friendship total is the total HP. Damage is quite literally just damage; you probably shouldn't trust that damage is always something.

    public static void GetDamageDealtToFriends(ref float damage, ref float friendship_total, float friend_strength, float friendship_sharing = 0f)
    {
        int num_friends = GetNumberOfFriends(friendship_total, friend_strength);
        // No friends means the pool is empty, and damage and friendship_total are left untouched.
        if(num_friends == 0)
        {
            return;
        }

        // Friendship is the foe. We take a modified version of damage and strike the friend to the ground.
        float ownershipOverAllDamage;
        // capMeter is the part of the hit the friends absorb, rounded up; with damage 30 and
        // sharing 0.25 it is Ceil(22.5) = 23, and the remaining 7 stays with the player.
        float capMeter = Mathf.Ceil(damage * (1f - friendship_sharing));
        // this is a 30 damage attack. I have 30 HP. I should now be going with capMeter = 30, friendship_total = 0
        // note that friendship_sharing affects how much of your own damage goes to you.

        ownershipOverAllDamage = damage - capMeter;

        // Friends soak up to their pool; any shortfall turns the total negative and is handled
        // below.
        friendship_total = friendship_total - capMeter;

        if(friendship_total >= 0f)
        {
            capMeter = 0f;
        }
        else
        {
            // Overflow past an empty pool is handed back as damage: pool 10 against capMeter 23
            // leaves 13 spilling over, plus the 7 kept, so damage becomes 20.
            capMeter = -friendship_total;
            friendship_total = 0f;
        }
        // On return damage holds only what the player takes, and friendship_total is never
        // negative.
        damage = capMeter + ownershipOverAllDamage;
    }
}
