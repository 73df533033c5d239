/*
 * Holds the inspector list of tarot cards and serves them by ID. Ownership lives in
 * GlobalAttributes under "TAROT_" plus the uppercased ID, where 0 is not owned, 1 newly owned and
 * 2 seen. Start builds the lookup table that ApplyStats reads, so ApplyStats depends on Start
 * having run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TarotManager : MonoBehaviour 
{
    [System.Serializable]
    public class TarotCard
    {
		public string cardID;
		public string image;
		public Sprite img;
		public float darkAlpha;
		[TextArea(5,10)]
		public string desc;
        [TextArea]
        public string bonus;
		public string cardName;
		[TextArea]
		public string hint;
		public int cardNum;
        public int sortNum;
		public EventOptionStatInfluence[] statEffects;
    }

	public List<TarotCard> cards;

	public float defaultDarkAlpha = .75f;

	[TextArea]
	public string betweenDescAndBonus;

    private Hashtable cardTable;
	public string cardBack;

	public static TarotManager Instance;
	void Awake()
	{
		// A second manager removes only this component and leaves the first one as Instance.
		if(Instance != null)
		{
			Destroy(this);
			return;
		}
		Instance = this;
	}

	void Start ()
	{
        cardTable = new Hashtable();
        foreach(TarotCard card in cards)
        {
			// An alpha outside (0, 1] falls back to the default: with the default 0.75, a 0 or 1.2
			// becomes 0.75, while 1 stays.
			if(card.darkAlpha <=0f || card.darkAlpha > 1)
			{
				card.darkAlpha = defaultDarkAlpha;
			}
            // Keys are uppercased, so IDs that differ only in case share one entry and the later
            // card in the list wins.
            cardTable[card.cardID.ToUpper()] = card;
        }
	}
	
	public float HasCard(string cardID)
	{ return GlobalAttributes.Instance.GetAttribute("TAROT_" + cardID.ToUpper()); }
	
	public List<TarotCard> GetAllPlayerCards(bool onlyNewCards = false)
	{
		List<TarotCard> cardList = new List<TarotCard>();
		foreach(TarotCard card in cards)
		{
			if(HasCard(card.cardID) != 0)
			{
				// With onlyNewCards only value 1 (owned, not yet seen) passes; otherwise any
				// nonzero value does.
				if(!onlyNewCards || HasCard(card.cardID) == 1)
				{
					cardList.Add(card);
				}
			}
		}
		return cardList;
	}
	
	public void ApplyStats(string cardID)
	{
		// Unknown IDs are ignored, and the lookup is case-insensitive through ToUpper.
		if(cardTable.Contains(cardID.ToUpper()))
		{
			EventOptionStatInfluence[] statEffects = ((TarotCard)cardTable[cardID.ToUpper()]).statEffects;

			foreach(EventOptionStatInfluence stat in statEffects)
			{
				stat.ApplyInfluence();
			}
		}
	}
	
	[ContextMenu("Sort tarot cards in order")]
	public void UpdateListBySortOrder()
	{
		TarotCard[] newcards = cards.ToArray();
		// Orders by sortNum, then by cardNum: (1, 5) comes before (1, 7), which comes before (2,
		// 0).
		System.Array.Sort<TarotCard>(newcards, delegate(TarotCard a, TarotCard b)
		{
			if(a.sortNum == b.sortNum)	return a.cardNum.CompareTo(b.cardNum);
			return a.sortNum.CompareTo(b.sortNum);
		});
		cards = new List<TarotCard>(newcards);
	}
	
	public void SetTarotCardsSeen()
	{
		foreach(TarotCard tarot in cards)
		{
			if(GlobalAttributes.Instance.GetAttribute("TAROT_" + tarot.cardID.ToUpper()) == 1)
			{
				GlobalAttributes.Instance.SetAttribute("TAROT_" + tarot.cardID.ToUpper(), 2);
			}
		}
	}
}
