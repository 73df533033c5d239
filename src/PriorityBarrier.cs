/*
 * A modal prompt. ShowPriorityText and both SetBarrier overloads activate the object, show either
 * the yes/no buttons or the continue buttons, and fit the text. They also set which listener to
 * notify, clearing the one not given. RunButton and RunNoButton are the response handlers: yes
 * invokes the stored button's OnClick and the callback with "GO"; no invokes only the callback,
 * with "NO". AddResponseCallback replaces the callback without clearing a stored button, so both
 * can fire.
 */
using TMPro;
using UnityEngine;

public class PriorityBarrier : MonoBehaviour {

    public Vector2 bounds;
    public float startingFontSize;
    public float fontSizeGradient;
    public TextMeshPro textBox;
    public UI_Button yesButton;
    public GameObject confirmationButtons;
    public GameObject continueButtons;

    public bool last_selection_was_affirmative;
    
    private UI_Button callingButton;

    public delegate void Callback(string response);
    private Callback storedCallback;

    #region On Disable
    private void OnDisable() {
        // This requires a UI_Element on the same object.
        GetComponent<UI_Element>().OnDeactivate.Invoke();
    }
    #endregion


    #region Action Methods
    public void ShowPriorityText(string text, bool confirmation = false) {

        gameObject.SetActive(true);

        if (confirmation) {
            confirmationButtons.SetActive(true);
            continueButtons.SetActive(false);
        } else {
            confirmationButtons.SetActive(false);
            continueButtons.SetActive(true);
        }


        SetTextOnTextBox(text);
        callingButton = null;
        storedCallback = null;

    }

    public void SetBarrier(UI_Button button, string text, bool confirmation = true) {

        gameObject.SetActive(true);

        if (confirmation) {
            confirmationButtons.SetActive(true);
            continueButtons.SetActive(false);
        } else {
            confirmationButtons.SetActive(false);
            continueButtons.SetActive(true);
        }


        SetTextOnTextBox(text);
        callingButton = button;
        storedCallback = null;
    }

    public void SetBarrier(Callback callback, string text, bool confirmation = true) {

        gameObject.SetActive(true);

        if (confirmation) {
            confirmationButtons.SetActive(true);
            continueButtons.SetActive(false);
        } else {
            confirmationButtons.SetActive(false);
            continueButtons.SetActive(true);
        }


        SetTextOnTextBox(text);
        callingButton = null;
        storedCallback = callback;
    }

    public void AddResponseCallback(Callback callback) {
        storedCallback = callback;
    }

    #endregion


    #region Helpers
    public void SetTextOnTextBox(string text) {

        textBox.text = text;
        textBox.fontSize = startingFontSize;
        textBox.ForceMeshUpdate();


        // The font shrinks by fontSizeGradient each pass until the text fits, for at most 100
        // passes. Starting at 10 with a gradient of 0.9 gives 9, then 8.1, and so on. A gradient
        // of 1 or more never shrinks, so only the cap ends the loop.
        float runs = 0f;
        Vector2 textBounds = textBox.GetPreferredValues();

        while (CheckBounds(textBounds) && runs < 100) {
            runs += 1;
            textBox.fontSize *= fontSizeGradient;
            textBox.ForceMeshUpdate();
            textBounds = textBox.GetPreferredValues();
        }
    }


    /// <summary>
    /// Only the shorter side is tested. Preferred size (300, 50) with bounds (200, 40) returns
    /// true, because 50 &gt; 40, while the width is not checked. A square tests both sides.
    /// </summary>
    public bool CheckBounds(Vector2 textBounds) {
        if (textBounds.x > textBounds.y) {
            return textBounds.y > bounds.y;
        } else if (textBounds.y > textBounds.x){
            return textBounds.x > bounds.x;
        } else {
            return textBounds.x > bounds.x || textBounds.y > bounds.y;
        }
    }

    public void RunButton() {
        last_selection_was_affirmative = true;
        if(callingButton != null) {
            callingButton.OnClick.Invoke();
        }
        if(storedCallback != null) {
            storedCallback.Invoke("GO");
        }
    }

    public void RunNoButton() {
        last_selection_was_affirmative = false;
        if (storedCallback != null) {
            storedCallback.Invoke("NO");
        }
    }
    #endregion
}
