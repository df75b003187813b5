using UnityEngine;
using UnityEngine.UI;

public class DebugShow : MonoBehaviour
{
    public static Text ShowText;

    // Use this for initialization
    void Start()
    {
        ShowText = GameObject.Find("DebugText").GetComponent<Text>();
    }

    public static void Show(string _info)
    {
        ShowText.text += _info + System.Environment.NewLine;
    }

}
