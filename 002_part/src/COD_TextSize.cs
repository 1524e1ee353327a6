/*
 * Wraps text to a fixed width by measuring each character's rendered width through the TextMesh
 * renderer's bounds and caching it per character. Start must run first: it fetches the TextMesh
 * and renderer and seeds the cache with the widths of 'a' and of a space. Wrap then builds each
 * paragraph word by word, asking GetTextWidth for the width of each candidate line.
 */
using UnityEngine;
using System.Collections;

public class COD_TextSize : MonoBehaviour {
    Hashtable dict;
    public float width;
    TextMesh textMesh;
    Renderer r;

    public string Wrap(string text){
        textMesh.text = text;

        string fullText = string.Empty;
        string[] fullSplit = text.Split('\n');
        foreach (string textPart in fullSplit){
            string result = string.Empty;
            string line = string.Empty;
            string[] words = textPart.Split(' ');
            foreach (string word in words)

            {
                string currentLine = line + " " + word;
                textMesh.text = currentLine;
                float lineLength = GetTextWidth(textMesh.text);
                if (lineLength > width){
                    result += line + '\n';
                    line = word;
                }
                else{
                    line = currentLine;
                }
            }
            result += line;
            // Each paragraph's result begins with the space put before its first word, or with a
            // newline if that word alone overflowed, so Substring(1) drops that first character.
            fullText += result.Substring(1, result.Length - 1) + '\n';
        }
        string final = fullText.Substring(0, fullText.Length - 1);
        return final;
    }

    void Start(){
        textMesh = transform.GetComponent<TextMesh>();
        r = textMesh.renderer;
        dict = new Hashtable();
        GetSpace();
    }

    void GetSpace(){
        string origText = textMesh.text;
        textMesh.text = "a";
        float singleA = r.bounds.size.x;
        textMesh.text = "a a";
        // The space is measured between two letters: for example, 'a' = 10 and "a a" = 24 gives a
        // space of 4.
        float spaceA = r.bounds.size.x - (2 * singleA);
        dict.Add(' ', spaceA);
        dict.Add('a', singleA);
        textMesh.text = origText;
    }

    public float GetTextWidth(string s){
        char[] letters = s.ToCharArray();
        float ret = 0;
        string origText = textMesh.text;
        foreach (char c in letters){
            if (dict.ContainsKey(c)){
                ret += (float)dict[c];
            }
            else{
                // An unseen character is measured once by rendering it alone and is then cached.
                textMesh.text = string.Empty + c;
                float w = r.bounds.size.x;
                dict.Add(c, w);
                ret += w;
            }
        }
        textMesh.text = origText;
        return ret;
    }
}
