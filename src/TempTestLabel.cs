using System.IO;
using UnityEngine;

public class TempTestLabel : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
		// Lists the directories under "/" and "/sdcard" on the label.
		UILabel label = GetComponent<UILabel>();

        string info = string.Empty;
        string[] res = Directory.GetDirectories("/");
        if (res != null && res.Length > 0)
        {   
            for (int i = 0; i < res.Length; i++)
            {
                info += (res[i] + "\n");
            }
        }
        else
        {
            if (res == null)
            {
                info = "null";
            }
            else
            {
                info = "dirs: " + res.Length;
            }
        }
        info += "\n";
        label.text = info;

        // The else branches below replace the whole text, which drops the root listing.
        res = Directory.GetDirectories("/sdcard");
        if (res != null && res.Length > 0)
        {
            for (int i = 0; i < res.Length; i++)
            {
                info += (res[i] + "\n");
            }
        }
        else
        {
            if (res == null)
            {
                info = "null";
            }
            else
            {
                info = "dirs: " + res.Length;
            }
        }
        label.text = info;
	}
}
