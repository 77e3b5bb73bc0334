// Stand-in for the NGUI kit: UIInput, a text field that takes typed text and runs its onChange and onSubmit handlers.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum Validation { None, Integer, Float, Alphanumeric, Username, Name }

    public static UIInput current;
    public static UIInput selection;

    public UILabel label;
    public Validation validation = Validation.None;
    public int characterLimit = 0;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            if (value == null) value = "";
            if (mValue == value) return;
            mValue = value;
            if (label != null) label.text = mValue;
            Run(onChange);
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value) UICamera.selectedObject = gameObject;
            else if (isSelected) UICamera.selectedObject = null;
        }
    }

    /// <summary>NGUI sends OnSelect when the field takes or loses the input focus.</summary>
    protected virtual void OnSelect(bool isSelected)
    {
        if (isSelected) selection = this;
        else if (selection == this) selection = null;
    }

    /// <summary>Types the text at the end, keeping the characters that the validation and the limit let through.</summary>
    public void Insert(string text)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(mValue);
        foreach (char c in text)
        {
            if (characterLimit > 0 && sb.Length >= characterLimit) break;
            char v = Validate(sb.ToString(), c);
            if (v != 0) sb.Append(v);
        }
        value = sb.ToString();
    }

    /// <summary>The return key: runs the onSubmit handlers.</summary>
    public void Submit() { Run(onSubmit); }

    char Validate(string text, char ch)
    {
        switch (validation)
        {
            case Validation.Integer:
                if (char.IsDigit(ch) || (ch == '-' && text.Length == 0)) return ch;
                return (char)0;
            case Validation.Float:
                if (char.IsDigit(ch) || (ch == '-' && text.Length == 0) || (ch == '.' && !text.Contains("."))) return ch;
                return (char)0;
            case Validation.Alphanumeric:
                return char.IsLetterOrDigit(ch) ? ch : (char)0;
            case Validation.Username:
                return char.IsLetterOrDigit(ch) ? char.ToLowerInvariant(ch) : (char)0;
            case Validation.Name:
                return char.IsLetter(ch) || (ch == ' ' && text.Length > 0 && text[text.Length - 1] != ' ') ? ch : (char)0;
        }
        return ch;
    }

    void Run(List<EventDelegate> list)
    {
        UIInput prev = current;
        current = this;
        try { EventDelegate.Execute(list); }
        finally { current = prev; }
    }
}
