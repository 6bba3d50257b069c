/*
 * Each time the component is enabled, it localizes the base format key and every value key, fills
 * the format with the localized values and writes the result to a UILabel.
 */
using UnityEngine;

public class UISpecialText : MonoBehaviour {
    public Component  m_Component;

    public string     m_BaseString;
    public string[]   m_Values;
    
    void Start () {
	}

    void OnEnable () {
        string[] aParamStrings = new string[m_Values.Length];
        for (int i = 0; i < m_Values.Length; ++i)
            aParamStrings [i] = Localization.Get(m_Values[i]);

        // Every localized value fills the matching {n} placeholder, so a placeholder index of
        // m_Values.Length or more throws FormatException.
        SetUILabel(string.Format(Localization.Get(m_BaseString), aParamStrings));
    }

    void OnDisable () {
    }

   private void SetUILabel(string sText)
   {
       UILabel uiLabel = m_Component as UILabel;

       // If m_Component is not a UILabel, this falls back to a label on the same GameObject, and
       // if there is none the text is dropped.
       if (uiLabel == null)
       {
           if (gameObject == null)
               return;

           uiLabel = GetComponent<UILabel>();
           if (uiLabel == null)
               return;
       }

       uiLabel.text = sText;
   }

    private UILabel GetUILabel()
    {
        UILabel uiLabel = m_Component as UILabel;

        if (uiLabel == null)
            uiLabel = GetComponent<UILabel>();

        return uiLabel;      
     }
    
    
}
