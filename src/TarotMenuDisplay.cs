/*
 * Pages through the tarot cards one at a time for a menu. Owned cards show their image and
 * description, and unowned cards with a hint show the locked image and the hint. Cards with
 * neither are skipped. DisplayCard and the two Cycle methods call each other, moving tarotIndex in
 * the requested direction until a showable card is reached. UpdateButtons greys out and disables
 * each arrow that has no showable card beyond it. Enable must run before DisplayCard, since it
 * sets the list the other methods read.
 */
using UnityEngine;
using System.Collections.Generic;

public class TarotMenuDisplay : MonoBehaviour 
{
	public int tarotIndex;
	private List<TarotManager.TarotCard> activeCards;
	private FocusFiller filler;
	public Sprite lockedImage;

    public GameObject leftSquareArrow;
    public GameObject rightSquareArrow;
	// Use this for initialization
	void Start () 
	{ filler = GetComponent<FocusFiller>();
	}
	
	public void Enable()
	{
		// This is the manager's own list object, not a copy, so changes made to that list show
		// here.
		activeCards = TarotManager.Instance.cards;
		DisplayCard(true);
	}
	
	public void DisplayCard(bool cycleForward)
	{ 
	UpdateButtons();
	// Nothing is drawn when the list is empty or when no card at or around the index can be shown,
	// and this early return also ends the skipping below.
	if(activeCards.Count < 1 || !(CanShowTarot(tarotIndex) || HasNextTarot(tarotIndex) || HasPreviousTarot(tarotIndex)))
		return;
	
			string cardName = activeCards[tarotIndex].cardName;
			string cardDesc = activeCards[tarotIndex].desc;
			Sprite image = null;
			if(GlobalAttributes.Instance.GetAttribute("TAROT_" + activeCards[tarotIndex].cardID) >= 1)
			{
				image = activeCards[tarotIndex].img;
				cardName = activeCards[tarotIndex].cardName;
				cardDesc = activeCards[tarotIndex].desc;
			}
			else if(activeCards[tarotIndex].hint != string.Empty)
			{
				image = lockedImage;
				cardName = activeCards[tarotIndex].cardName;
				cardDesc = activeCards[tarotIndex].hint;
			}
			else
			{
				// A hintless card is skipped forward unless it is the last, and backward unless it
				// is the first. For example, with A owned, B hintless and C owned, moving forward
				// onto B lands on C.
				if(cycleForward)
				{
					if(tarotIndex < activeCards.Count-1)
					{
						CycleForward();
					}else{
						CycleBackward();
					}
				}
				else
				{
					if(tarotIndex > 0)
					{
						CycleBackward();
					}else{
						CycleForward();
					}
				}
				return;
			}
			
			if(image != null)
				filler.UpdateInformation(image, cardName, cardDesc);
	}

    public bool CanShowTarot(int tarotIndex)
    {
        // The parameter shadows the field, so any index can be tested without moving the view.
        if (tarotIndex > activeCards.Count - 1 || tarotIndex < 0)
            return false;
        if (GlobalAttributes.Instance.GetAttribute("TAROT_" + activeCards[tarotIndex].cardID) >= 1)
        {
            return true;
        }
        else if (activeCards[tarotIndex].hint != string.Empty)
        {
            return true;
        }
        return false;
    }

    public bool HasNextTarot(int tarotIndex)
    {
        while(tarotIndex < activeCards.Count - 1)
        {
            tarotIndex++;
            if(CanShowTarot(tarotIndex))
            {
                return true;
            }
        }
        return false;
    }

    public bool HasPreviousTarot(int tarotIndex)
    {
        while (tarotIndex > 0)
        {
            tarotIndex--;
            if (CanShowTarot(tarotIndex))
            {
                return true;
            }
        }
        return false;
    }

    public void UpdateButtons()
    {
        if (!HasNextTarot(tarotIndex))
        {
            // The UI_Button sits two levels above the arrow sprite, and a disabled arrow is drawn
            // at half brightness with its alpha kept.
            rightSquareArrow.transform.parent.parent.GetComponent<UI_Button>().SetEnabled(false);
            rightSquareArrow.GetComponent<SpriteRenderer>().color = new Color(.5f, .5f, .5f, rightSquareArrow.GetComponent<SpriteRenderer>().color.a);
        }
        else
        {
            rightSquareArrow.transform.parent.parent.GetComponent<UI_Button>().SetEnabled(true);
            rightSquareArrow.GetComponent<SpriteRenderer>().color = new Color(1, 1,1, rightSquareArrow.GetComponent<SpriteRenderer>().color.a);
        }


        if (!HasPreviousTarot(tarotIndex))
        {
            leftSquareArrow.transform.parent.parent.GetComponent<UI_Button>().SetEnabled(false);
            leftSquareArrow.GetComponent<SpriteRenderer>().color = new Color(.5f, .5f, .5f, leftSquareArrow.GetComponent<SpriteRenderer>().color.a);

        }
        else
        {
            leftSquareArrow.transform.parent.parent.GetComponent<UI_Button>().SetEnabled(true);
            leftSquareArrow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, leftSquareArrow.GetComponent<SpriteRenderer>().color.a);

        }
    }
	
	public void CycleForward()
	{
		// Clamped to the last index: with 3 cards, index 2 stays 2.
		tarotIndex = Mathf.Min(++tarotIndex, activeCards.Count-1);
		DisplayCard(true);
	}
	public void CycleBackward()
	{
		tarotIndex = Mathf.Max(--tarotIndex, 0);
		DisplayCard(false);
	}
}
