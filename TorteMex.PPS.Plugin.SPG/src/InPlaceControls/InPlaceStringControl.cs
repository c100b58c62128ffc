/*
 * Limits what can be typed into an in-place text box for string properties. IsAllowed first tests
 * a candidate value against MaximumLength. Unless AllowAllCharacters is set, it then tests each
 * character, either by Unicode category (CultureAware) or against the AllowedCharacters list. The
 * properties only store the settings that IsAllowed reads.
 */
using System;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
  /// <summary>
  /// Represents an in place string control; the settings come from the property's
  /// StringPropertyValidatorAttribute and limit which characters and how many can be typed.
  /// </summary>
  public class InPlaceStringControl : InPlaceTextBoxControl
  {
    private bool m_allowAllCharacters = true;
    private string m_allowedCharacters = string.Empty;
    private int m_minimumLength;
    private int m_maximumLength = int.MaxValue;
    private bool m_cultureAware;
    private bool m_allowLetters = true;
    private bool m_allowDigits = true;
    private bool m_allowSpaces = true;

    public InPlaceStringControl()
      : base(false)
    {
    }

    #region Public Properties

    public bool AllowAllCharacters
    {
      get { return m_allowAllCharacters; }
      set { m_allowAllCharacters = value; }
    }

    public string AllowedCharacters
    {
      get { return m_allowedCharacters; }
      // Null is stored as empty. With CultureAware off, an empty list rejects every non-empty
      // value.
      set { m_allowedCharacters = value ?? string.Empty; }
    }

    public CharacterCasing Casing
    {
      get { return CharacterCasing; }
      set { CharacterCasing = value; }
    }

    /// <summary>
    /// Not checked while typing (a value grows to its minimum); the validator checks it.
    /// </summary>
    public int MinimumLength
    {
      get { return m_minimumLength; }
      set { m_minimumLength = value; }
    }

    public int MaximumLength
    {
      get { return m_maximumLength; }
      set { m_maximumLength = value; }
    }

    public bool CultureAware
    {
      get { return m_cultureAware; }
      set { m_cultureAware = value; }
    }

    public bool AllowLetters
    {
      get { return m_allowLetters; }
      set { m_allowLetters = value; }
    }

    public bool AllowDigits
    {
      get { return m_allowDigits; }
      set { m_allowDigits = value; }
    }

    public bool AllowSpaces
    {
      get { return m_allowSpaces; }
      set { m_allowSpaces = value; }
    }

    #endregion

    /// <summary>
    /// For example, MaximumLength 4 rejects "abcde" even with all characters allowed, and
    /// AllowedCharacters "ABC" accepts "AB" but rejects "AD" at D. An empty value always passes.
    /// </summary>
    protected override bool IsAllowed(string value)
    {
      if (value.Length > m_maximumLength)
      {
        return false;
      }
      if (m_allowAllCharacters)
      {
        return true;
      }
      foreach (char c in value)
      {
        bool allowed;
        if (m_cultureAware)
        {
          // Char.IsLetter and Char.IsDigit follow Unicode, so é counts as a letter. Only the plain
          // space counts as a space, so a tab is rejected. AllowedCharacters is not read on this
          // branch.
          allowed = Char.IsLetter(c) ? m_allowLetters : Char.IsDigit(c) ? m_allowDigits : c == ' ' && m_allowSpaces;
        }
        else
        {
          allowed = m_allowedCharacters.IndexOf(c) != -1;
        }
        if (!allowed)
        {
          return false;
        }
      }
      return true;
    }
  }
}
