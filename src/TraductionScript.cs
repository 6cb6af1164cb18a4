/*
 * Returns localized strings by index from the Chinese, French or English array, chosen by the
 * system language name captured in Start.
 */
using UnityEngine;

public class TraductionScript : MonoBehaviour {

    public string[] french;
    public string[] english;
    public string[] chinese;

    string language;
    
    // Use this for initialization
    void Start () {
        language = Application.systemLanguage.ToString();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Any Chinese variant or French selects its own array, and every other language falls back to
    /// English; pos must be a valid index for the chosen array.
    /// </summary>
    public string GetString(int pos) {
        if (language == "Chinese" || language == "ChineseSimplified" || language == "ChineseTraditional") {
            return chinese[pos];
        } else if (language == "French") {
            return french[pos];
        } else {
            return english[pos];
        }
    }
}
