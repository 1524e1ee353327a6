/*
 * Lays out a string as a mesh of textured quads, one per glyph, and reveals it one character at a
 * time over several frames. ChangeText cancels any running reveal and builds a size table for each
 * character from the font. It then splits the text into Line records, wrapped to maxWidth or not,
 * sets the pivot offsets and starts LeoLines, which runs GenerateLeoLine for each line in turn.
 * The vertex, uv and triangle arrays and the index counters are shared fields, filled step by
 * step. Setting skip removes the per-character delays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class LeoText : UIText {
	public bool skip;
	public bool isPlaying;
	
	/// <summary>
	/// Calling this while a reveal is running restarts from an empty mesh, because the old
	/// coroutines are stopped and the mesh and character table are cleared first.
	/// </summary>
	public override void ChangeText(string newText){
		StopAllCoroutines();
		isPlaying = false;
		mesh.Clear();
		characters.Clear();
		text = newText;
		
		// Only distinct non-whitespace characters are requested from the font, plus '0', the
		// reference glyph that all heights are scaled against.
		var uniqueChars = text.Distinct().ToArray();
		string uniqueText = new string(uniqueChars);
		fontLetters = Regex.Replace(uniqueText, @"\s+", string.Empty);
		
		fontLetters += "0"; //we always establish the font size on '0'
		font.RequestCharactersInTexture(fontLetters, fontSize);
		
		index = 0;
		tindex = 0;
		line = 0;
		float height0 = 0;
		float down0 = 0;
		
		CharacterInfo ci;
		// With fontSize 0 the font's default size is used; otherwise the same table is built with
		// fontSize passed to GetCharacterInfo.
		if (fontSize == 0){
			if (font.GetCharacterInfo('0', out ci)){
				height0 = -ci.vert.height;
				down0 = ci.vert.y;
			}
			
			foreach (char c in fontLetters){
				if (font.GetCharacterInfo(c, out ci) && !characters.ContainsKey(c)){
					CharInfo newInfo = new CharInfo();
					
					// A glyph as tall as the reference gets charHeight equal to height; one half
					// as tall, with height 10, gets 5. Width keeps the glyph's own aspect ratio,
					// and toNext and xOffset scale the advance and bearing by the same factor,
					// width / vert.width.
					newInfo.charHeight = height * (-ci.vert.height / height0);
					float charWidth = ci.vert.width / -ci.vert.height;
					newInfo.width = charWidth * newInfo.charHeight;
					newInfo.toNext = (ci.width / ci.vert.width) * newInfo.width;
					newInfo.xOffset = (ci.vert.x / ci.vert.width) * newInfo.width;
					// charY places the glyph's top relative to the reference glyph's vertical
					// offset, in the same height units.
					newInfo.charY = -height * ((-ci.vert.y + down0) / height0);
					
					Rect charUV = ci.uv;
					// Flipped glyphs lie rotated in the atlas, so the uv corners are permuted to
					// keep vertices 0 to 3 as top-left, bottom-left, top-right and bottom-right.
					if (ci.flipped){
						newInfo.uvs[0] = new Vector2(charUV.x + charUV.width, charUV.y);
						newInfo.uvs[1] = new Vector2(charUV.x, charUV.y);
						newInfo.uvs[2] = new Vector2(charUV.x + charUV.width, charUV.y + charUV.height);
						newInfo.uvs[3] = new Vector2(charUV.x, charUV.y + charUV.height);
					}
					else {
						newInfo.uvs[0] = new Vector2(charUV.x, charUV.y + charUV.height);
						newInfo.uvs[1] = new Vector2(charUV.x, charUV.y);
						newInfo.uvs[2] = new Vector2(charUV.x + charUV.width, charUV.y + charUV.height);
						newInfo.uvs[3] = new Vector2(charUV.x + charUV.width, charUV.y);
					}
					characters.Add(c, newInfo);
				}
			}
		}
		else {
			if (font.GetCharacterInfo(zero, out ci, fontSize)){
				height0 = -ci.vert.height;
				down0 = ci.vert.y;
			}
			
			foreach (char c in fontLetters){
				if (font.GetCharacterInfo(c, out ci, fontSize) && !characters.ContainsKey(c)){
					CharInfo newInfo = new CharInfo();
					
					newInfo.charHeight = height * (-ci.vert.height / height0);
					float charWidth = ci.vert.width / -ci.vert.height;
					newInfo.width = charWidth * newInfo.charHeight;
					newInfo.toNext = (ci.width / ci.vert.width) * newInfo.width;
					newInfo.xOffset = (ci.vert.x / ci.vert.width) * newInfo.width;
					newInfo.charY = -height * ((-ci.vert.y + down0) / height0);
					
					Rect charUV = ci.uv;
					if (ci.flipped){
						newInfo.uvs[0] = new Vector2(charUV.x + charUV.width, charUV.y);
						newInfo.uvs[1] = new Vector2(charUV.x, charUV.y);
						newInfo.uvs[2] = new Vector2(charUV.x + charUV.width, charUV.y + charUV.height);
						newInfo.uvs[3] = new Vector2(charUV.x, charUV.y + charUV.height);
					}
					else {
						newInfo.uvs[0] = new Vector2(charUV.x, charUV.y + charUV.height);
						newInfo.uvs[1] = new Vector2(charUV.x, charUV.y);
						newInfo.uvs[2] = new Vector2(charUV.x + charUV.width, charUV.y + charUV.height);
						newInfo.uvs[3] = new Vector2(charUV.x + charUV.width, charUV.y);
					}
					characters.Add(c, newInfo);
				}
			}
		}
		
		// The arrays are sized for every character of the text, which is an upper bound, since
		// whitespace and unknown characters get no quad.
		v = new Vector3[text.Length * 4];
		t = new int[text.Length * 6];
		u = new Vector2[text.Length * 4];
		
		var lines = new List<Line>();
		
		if (wrap){
			Line curLine = new Line();
			string[] textLines = text.Split('\n');
			foreach (string textLine in textLines){
				string[] chunk = textLine.Split(' ');
				float currentX = 0;
				bool first = true; //first word
				var createdLine = new List<string>(); //to store the words of the current line
				foreach (string word in chunk){
					//calculate the length of the current word
					float currentWordlength = 0;
					foreach (char c in word){ //calculated based on the character widths as a ratio to height
						if (characters.ContainsKey(c)){
							// A word's measured length adds, for each known character, its toNext
							// plus padding of height/15; each gap between words counts as
							// height/2.
							currentWordlength += height / 15f + (characters[c].toNext);
						}
					}
					currentX += currentWordlength;
			
					// When this word pushes the line past maxWidth, the words before it are closed
					// into a line and this word starts the next one. The first word of a paragraph
					// is never moved, so an over-long word stays on its own line.
					if (currentX > maxWidth && !first){
						curLine.words = createdLine.ToArray();
						curLine.yStart = line * 1.2f;
						switch (alignment){
							case Alignment.Middle:{
								// currentX minus the new word is the closed line's width, trailing
								// space included; with maxWidth 100 and width 60, centring gives
								// xStart 20.
								curLine.xStart = (maxWidth / 2f) - ((currentX - currentWordlength) / 2f);
								break;
							}
							case Alignment.Right:{
								curLine.xStart = maxWidth - (currentX - currentWordlength);
								break;
							}
							default:{ //assumed alignment left or unassigned
								curLine.xStart = 0;
								break;
							}
						}
			
						lines.Add(curLine);
						curLine = new Line();
						line++;
						createdLine.Clear();
						// currentX restarts at the length of the carried word; its following space
						// is added just below.
						currentX = currentWordlength;
					}
			
					createdLine.Add(word);//add the word to the new line
					currentX += height/2;//one space in between
					first = false;
				}
		
				//at the end of each section we want to close that line and do an \n.
				curLine.words = createdLine.ToArray();
				// yStart counts lines in steps of 1.2 line heights; GenerateLeoLine multiplies it
				// by height.
				curLine.yStart = line * 1.2f;
				switch (alignment){
					case Alignment.Middle:{
						curLine.xStart = (maxWidth / 2f) - (currentX / 2f);
						break;
					}
					case Alignment.Right:{
						curLine.xStart = maxWidth - currentX;
						break;
					}
					default:{ //assumed alignment left or unassigned
						curLine.xStart = 0;
						break;
					}
				}
				lines.Add(curLine);
				curLine = new Line();
				line++;
			}
			// The whole block is shifted by the full or half box width in x, and in y by the block
			// height in line units, (line - 1) * 1.2 + 1. For example, 3 lines give 3.4, halved to
			// 1.7 for middle pivots.
			switch(pivot){
					case Pivot.Top_Left:{ //Top Left
						break;
					}
					case Pivot.Top_Centre:{ //Top Centre
						xOffset = -maxWidth / 2f;
						break;
					}
					case Pivot.Top_Right:{ //Top Right
						xOffset = -maxWidth;
						break;
					}
					case Pivot.Left:{ //Middle Left
						yOffset = -((line - 1) * 1.2f + 1) / 2f;
						break;
					}
					case Pivot.Centre:{ //Middle Centre
						yOffset = -((line - 1) * 1.2f + 1) / 2f;
						xOffset = -maxWidth / 2f;
						break;
					}
					case Pivot.Right:{ //Middle Right
						yOffset = -((line - 1) * 1.2f + 1) / 2f;
						xOffset = -maxWidth;
						break;
					}
					case Pivot.Bot_Left:{ //Bottom Left
						yOffset = -((line - 1) * 1.2f + 1);
						break;
					}
					case Pivot.Bot_Centre:{ //Bottom Centre
						yOffset = -((line - 1) * 1.2f + 1);
						xOffset = -maxWidth / 2f;
						break;
					}
					case Pivot.Bot_Right:{ //Bottom Right
						yOffset = -((line - 1) * 1.2f + 1);
						xOffset = -maxWidth;
						break;
					}
				}
		}
		else{ //NO WRAPPING!
			var textLines = text.Split('\n');
			// Without wrapping, each paragraph is one line. Its length, with gaps of height/2 only
			// between words, is kept so that lines can be aligned against the longest one.
			float longestLine = 0;
			line = 0;
			foreach (string textLine in textLines){
				Line curLine = new Line();
				var results = new List<string>();
				float currentLength = 0;
				string[] chunk = textLine.Split(' ');
				for (int i = 0; i < chunk.Length; i++){
					string part = chunk[i];
					foreach (char c in part){
						if (characters.ContainsKey(c)){
							currentLength += height / 15f + (characters[c].toNext);
						}
					}
					results.Add(chunk[i]);
					if(i < chunk.Length - 1){
						currentLength += height/2;
					}
				}
				if(currentLength > longestLine){
					longestLine = currentLength;
				}
		
				curLine.words = results.ToArray();
				curLine.length = currentLength;
				curLine.yStart = line * 1.2f;
				lines.Add(curLine);
				line++;
			}
			switch (alignment){
				case Alignment.Middle:{ //middle aligned
					foreach (Line l in lines){
						// With a longest line of 80 and a line of 50, xStart is 15 for middle
						// alignment and 30 for right.
						l.xStart = (longestLine - l.length) / 2f;
					}
					break;
				}
				case Alignment.Right:{ //right aligned
					foreach (Line l in lines){
						l.xStart = longestLine - l.length;
					}
					break;
				}
				default:{ //assume left aligned
					break;
				}
			}
			
			switch(pivot){
					case Pivot.Top_Left:{ //Top Left
						break;
					}
					case Pivot.Top_Centre:{ //Top Centre
						xOffset = -longestLine / 2f;
						break;
					}
					case Pivot.Top_Right:{ //Top Right
						xOffset = -longestLine;
						break;
					}
					case Pivot.Left:{ //Middle Left
						yOffset = -((line - 1) * 1.2f + 1) / 2f;
						break;
					}
					case Pivot.Centre:{ //Middle Centre
						yOffset = -((line - 1) * 1.2f + 1) / 2f;
						xOffset = -longestLine / 2f;
						break;
					}
					case Pivot.Right:{ //Middle Right
						yOffset = -((line - 1) * 1.2f + 1) / 2f;
						xOffset = -longestLine;
						break;
					}
					case Pivot.Bot_Left:{ //Bottom Left
						yOffset = -((line - 1) * 1.2f + 1);
						break;
					}
					case Pivot.Bot_Centre:{ //Bottom Centre
						yOffset = -((line - 1) * 1.2f + 1);
						xOffset = -longestLine / 2f;
						break;
					}
					case Pivot.Bot_Right:{ //Bottom Right
						yOffset = -((line - 1) * 1.2f + 1);
						xOffset = -longestLine;
						break;
					}
				}
		}
		
		// The reveal runs as a coroutine, so ChangeText returns before any glyph is shown.
		StartCoroutine(LeoLines(lines));
	}
	
	/// <summary>
	/// Runs the lines strictly one after another by waiting on each line's coroutine. It then
	/// clears skip, so the next text is revealed with delays again.
	/// </summary>
	public IEnumerator LeoLines(List<Line> finalLines){
		isPlaying = true;
		foreach (Line l in finalLines){
			yield return StartCoroutine(GenerateLeoLine(l.words, l.xStart, l.yStart));
		}
		if (skip)
			skip = false;
		isPlaying = false;
	}
	
	/// <summary>
	/// Appends one quad for each known character at the shared index and tindex. startPos advances
	/// by the glyph's toNext, plus height/2 after each word. Characters missing from the table get
	/// no quad but still take the per-character wait.
	/// </summary>
	private IEnumerator GenerateLeoLine(string[] words, float xStart, float yStart){
		float startPos = xStart;
		foreach (string word in words){
			for (int chars = 0; chars < word.Length; chars++){
				char c = word[chars];
				if (characters.ContainsKey(c)){
					CharInfo charInfo = characters[c];
					// Subtracting (yOffset + yStart) * height moves later lines further down.
					v[index] = new Vector3(xOffset + startPos + charInfo.xOffset, charInfo.charY - ((yOffset + yStart) * height), 0);
					v[index + 1] = new Vector3(xOffset + startPos + charInfo.xOffset, charInfo.charY - ((yOffset + yStart) * height) - charInfo.charHeight, 0);
					v[index + 2] = new Vector3(xOffset + startPos + charInfo.width + charInfo.xOffset, charInfo.charY - ((yOffset + yStart) * height), 0);
					v[index + 3] = new Vector3(xOffset + startPos + charInfo.width + charInfo.xOffset, charInfo.charY - ((yOffset + yStart) * height) - charInfo.charHeight, 0);
		
					u[index] = characters[c].uvs[0];
					u[index + 1] = characters[c].uvs[1];
					u[index + 2] = characters[c].uvs[2];
					u[index + 3] = characters[c].uvs[3];
		
					// Each quad is two triangles, 0-1-2 and 2-1-3.
					t[tindex] = (index);
					t[tindex + 1] = (index + 1);
					t[tindex + 2] = (index + 2);
					t[tindex + 3] = (index + 2);
					t[tindex + 4] = (index + 1);
					t[tindex + 5] = (index + 3);
		
					startPos += charInfo.toNext;
					index += 4;
					tindex += 6;
		
					// The mesh is reassigned after every glyph, so each glyph shows as soon as it
					// is placed.
					if (mesh != null){
						mesh.Clear();
						mesh.vertices = v;
						mesh.uv = u;
						mesh.triangles = t;
						meshFilter.mesh = mesh;
					}
					
					// A full stop pauses for a quarter second, timed with Utilities.deltaTime, and
					// isPlaying is false during the pause.
					if (c == '.' && !skip){
						isPlaying = false;
						float time = 0.0f;
				        while (time < 0.25f)
				        {
				            time += Utilities.deltaTime;
				            yield return null;
				        }
					}
					else{
						isPlaying = true;
					}
				}
				
				// skip is checked before each wait, so setting it partway through makes the
				// remaining characters appear at once.
				if (!skip){
		        	float time = 0.0f;
			        while (time < 0.02f)
			        {
			            time += Utilities.deltaTime;
			            yield return null;
			        }
		        }
			}
			startPos += height/2;
		}
	}
}
