/*
 * Finds the card in TarotManager by case-insensitive name. If it is still unfound, spawns the
 * pop-up prefab, detaches it, and fills its sprite, title, rich-text description and darken alpha.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// One-shot spawner: it shows the card-get pop-up only when the card's global TAROT_ attribute is
/// 0 (not yet found), then destroys itself either way.
/// </summary>
public class TarotGetManager : MonoBehaviour
{
	[Header("Setup")]
	public GameObject cardGetAnimationPrefab;
	[Header("Card Information")]
	public string cardName;

	[Header("Automatic References")]
	public TarotCardGet animationManager;
	public SpriteRenderer cardGameObject;
	public TextMeshPro cardNameGameObject;
	public TextMeshPro cardDescriptionGameObject;

	void Start()
	{
		TarotManager.TarotCard card = TarotManager.Instance.cards.Find(o => o.cardName.ToUpper() == cardName.ToUpper());

		if (GlobalAttributes.Instance.GetAttribute("TAROT_" + card.cardID.ToUpper()) < 1)
		{
			Transform newCard = Instantiate(cardGetAnimationPrefab, transform).transform;
			// Detaching keeps the pop-up alive when this spawner destroys itself at the end of
			// Start.
			newCard.transform.parent = null;
			animationManager = newCard.GetComponent<TarotCardGet>();
			cardGameObject = newCard.Find("Card/CardFrontContainer/CardFront").GetComponent<SpriteRenderer>();
			cardNameGameObject = newCard.Find("Text1").GetComponent<TextMeshPro>();
			cardDescriptionGameObject = newCard.Find("Text2").GetComponent<TextMeshPro>();

			animationManager.attributeName = card.cardID.ToUpper();
			cardGameObject.sprite = card.img;
			cardNameGameObject.text = cardName;
			// Builds the description from the bold desc, the shared separator text, then the bonus
			// in italics at 80% size, using TextMeshPro rich-text tags.
			cardDescriptionGameObject.text = "<b>" + card.desc + "</b>" + TarotManager.Instance.betweenDescAndBonus + "<i><size=80%>" + card.bonus + "</size></i>";
			animationManager.darkenAlpha = card.darkAlpha;
        }
		
		Destroy (gameObject);
	}
}
