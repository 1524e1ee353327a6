/*
 * Keeps a static map from each font to the UIText objects that use it, so that when Unity rebuilds
 * a font's texture each registered text gets FontRegenerated. Register first takes the text out of
 * every font's list, and it hooks the rebuild callback only the first time a font is seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class FontManager {
    static public Dictionary<Font, List<UIText>> fontDatabase = new Dictionary<Font, List<UIText>>();
    static public bool canRegen = true;

    static public void Register(Font f, UIText t){
        RemoveOld(t);
        if (!fontDatabase.ContainsKey(f)){
	        var list = new List<UIText>();
			list.Add(t);
			fontDatabase.Add(f, list);

			f.textureRebuildCallback = ()=>{
				TextureRegen(f);
			};
		}
		else{
			if (!fontDatabase[f].Contains(t)){
				fontDatabase[f].Add(t);
			}
		}
    }

    static public void RemoveOld(UIText t){
        foreach (var kvp in fontDatabase){
            if (kvp.Value.Contains(t)){
                kvp.Value.Remove(t);
            }
        }
    }

    static public void TextureRegen(Font f){
        if (fontDatabase.ContainsKey(f)){
        	// The loop runs over a copy because destroyed entries are removed from the real list
        	// inside it.
        	var copy = new List<UIText>();
        	foreach (UIText entry in fontDatabase[f]){
        		copy.Add(entry);
        	}
            foreach (UIText text in copy){
                if (text != null){
                    text.FontRegenerated();
                }
                else{
                    fontDatabase[f].Remove(text);
                }
            }
        }
    }
}
