/*
 * Builds a text mesh for this object's MeshFilter from a dynamic Font and places it on screen.
 * Start converts height and maxWidth from their units, applies the font and material, builds the
 * mesh through ChangeText, then starts the SetPosition coroutine. ChangeText measures each
 * distinct non-whitespace character (plus '0') into the characters dictionary, splits the text
 * into Line records (wrapped to maxWidth or not), applies alignment and pivot, and has
 * GenerateLine write one quad per drawable character into the shared v, u and t arrays through the
 * index and tindex cursors. FontRegenerated rebuilds only the UVs from fresh glyph info, leaving
 * vertices and triangles as they are.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
 
public class UIText : MonoBehaviour
{
    public string text;
    public Font font;
    /// <summary>
    /// Glyph height in world units after SetHeight scales it in place by the unit factor, so each
    /// SetHeight call multiplies it again. Layout also uses it as the space width (height/2) and as
    /// the unit for line steps.
    /// </summary>
    public float height;
    /// <summary>
    /// Wrap limit when wrap is set; in non-wrap mode ChangeText overwrites it with the longest
    /// line's length.
    /// </summary>
    public float maxWidth;
    /// <summary>
    /// Zero makes ChangeText look glyphs up without a size; any other value requests and reads
    /// glyphs at this size.
    /// </summary>
    public int fontSize;
    /// <summary>
    /// When true, SetHeight sets fontSize to twice fHeight rounded, e.g. fHeight 12.3 gives 24.6,
    /// rounded to 25.
    /// </summary>
    public bool autoFontSize = false;
    public bool wrap;
    /// <summary>
    /// When true and the parent has a UIPanel, the anchor points come from that panel instead of
    /// the UI camera's edges.
    /// </summary>
    public bool relativeToParent;
    public enum Units
    {
        Pixels, Scaled_Pixels, Inches, CM, ScreenHeight, ScreenWidth
    }
    /// <summary>
    /// Added after anchoring, each axis converted by its own unit in offsetX and offsetY.
    /// </summary>
    public Vector2 offset;
    public Units offsetX, offsetY;
    /// <summary>
    /// If null, SetFont uses the font's own material; otherwise this material is used and tinted
    /// with colour.
    /// </summary>
    public Material material;
    public Color colour;
    public float lineGap;
    private UICamera uiCam;
 
    public Units heightUnit;
    public Units widthUnit;
    public enum Alignment
    {
        Left, Middle, Right
    }
    public Alignment alignment = Alignment.Left;
    
    public enum Pivot
    {
        Top_Left, Top_Centre, Top_Right,
        Left, Centre, Right,
        Bot_Left, Bot_Centre, Bot_Right
    }
    
    public Pivot pivot = Pivot.Top_Left;
    
    public enum Anchor
    {
       Top_Left, Top_Centre, Top_Right,
        Left, Centre, Right,
        Bot_Left, Bot_Centre, Bot_Right,
        Arbitrary
    }
    
    public Anchor anchor;
    /// <summary>
    /// Distinct non-whitespace characters of text followed by '0'; ChangeText builds it and
    /// FontRegenerated reuses it to refresh glyphs.
    /// </summary>
    public string fontLetters;
    protected MeshFilter meshFilter;
    protected Mesh mesh;
    /// <summary>
    /// Vertex, UV and triangle buffers sized from the full text length; spaces, newlines and
    /// characters without glyphs write nothing, so the trailing entries keep their defaults.
    /// </summary>
    protected Vector3[] v;
    protected Vector2[] u;
    protected int[] t;
    /// <summary>
    /// line counts laid-out lines; index and tindex are write cursors into v/u and t, advanced by 4
    /// and 6 per glyph.
    /// </summary>
    protected int line, index, tindex;
    /// <summary>
    /// The '0' glyph is the reference whose height and top every other glyph is scaled against.
    /// </summary>
    protected char zero = '0';
    /// <summary>
    /// xOffset and yOffset hold the pivot shift; they persist between ChangeText calls and are
    /// assigned only by the pivot cases that set them.
    /// </summary>
    protected float startPos, xOffset, yOffset;
    
    /// <summary>
    /// Per-character layout metrics and UV corners, rebuilt by ChangeText and updated by
    /// FontRegenerated.
    /// </summary>
    protected Dictionary<char, CharInfo> characters = new Dictionary<char, CharInfo>();
    
    /// <summary>
    /// When true, SetHeight derives fHeight from Screen.height rather than copying height.
    /// </summary>
    public bool calculatePixelHeight;
    protected float fHeight;
    
    void Start()
    {
        uiCam = Utilities.uiCam;
        SetFont(font);
        SetHeight(height);
        SetWidth(maxWidth);
        // meshFilter and mesh must exist before ChangeText, which clears and fills mesh and
        // assigns it back to meshFilter.
        meshFilter = transform.GetComponent<MeshFilter>();
        mesh = new Mesh();
        meshFilter.mesh = mesh;
        
        ChangeText(text);
        
        // Run as a coroutine because positioning may have to wait frames for the parent panel to
        // initialise.
        StartCoroutine( SetPosition() );
    }
    
    /// <summary>
    /// Scales the maxWidth field in place by the Utilities factor for widthUnit, e.g. Inches with
    /// maxWidth 2 and dpi 160 gives 320; Pixels leaves it unchanged.
    /// </summary>
    public void SetWidth(float w)
    {
        switch(widthUnit)
        {
            case Units.Scaled_Pixels: maxWidth *= Utilities.scale; break;
            case Units.CM: maxWidth *= Utilities.dpc; break;
            case Units.Inches: maxWidth *= Utilities.dpi; break;
            case Units.ScreenHeight: maxWidth *= Utilities.heightP; break;
            case Units.ScreenWidth: maxWidth *= Utilities.widthP; break;
            default: break;
        }
    }
    
    /// <summary>
    /// Scales the height field in place by the factor for heightUnit, then derives fHeight and, if
    /// autoFontSize is set, fontSize.
    /// </summary>
    public void SetHeight(float h)
    {
        switch(heightUnit)
        {
            case Units.Scaled_Pixels: height *= Utilities.scale; break;
            case Units.CM: height *= Utilities.dpc; break;
            case Units.Inches: height *= Utilities.dpi; break;
            case Units.ScreenHeight: height *= Utilities.heightP; break;
            case Units.ScreenWidth: height *= Utilities.widthP; break;
            default: break;
        }
        if(calculatePixelHeight)
        {
            // E.g. Screen.height 1000, height 20 and heightP 10 give 1000 * (20 / 1000) = 20.
            this.fHeight = Screen.height * (height/(100f * Utilities.heightP));
        }
        else
        {
            this.fHeight = height;
        }
        if(autoFontSize)
        {
            fontSize = Mathf.RoundToInt(2f * fHeight);
        }
    }
    
    public void SetFont(Font f)
    {
        font = f;
        // Registers this component with FontManager for the new font.
        FontManager.Register(f, this);
        if(material==null)
        {
            // Without a material of its own the renderer uses the font's material and colour is
            // not applied.
            renderer.material = font.material;
        }
        else
        {
            renderer.material = material;
            renderer.material.color = colour;
        }
    }
    
    public IEnumerator SetPosition()
    {
        // Camera position is read once at the start; the camera anchors below are measured from
        // it.
        Vector3 camPos = uiCam.transform.position;
 
        UIPanel parent = null;
        if(transform.parent!=null)
        {
            parent = transform.parent.GetComponent<UIPanel>();
        }
 
        Vector3 pos;
        if(relativeToParent && parent!=null)
        {
            // Waits one frame at a time until the parent reports initialised, so its anchor points
            // are read only after that.
            while(!parent.initialised)
                yield return null;
 
            switch(anchor)
            {
                // The panel's anchor points are offsets added to the panel's world position; z
                // always keeps this object's own depth.
                case Anchor.Top_Left: pos = new Vector3(parent.transform.position.x + parent.TopLeft.x, parent.transform.position.y + parent.TopLeft.y, transform.position.z); break;
                case Anchor.Top_Centre: pos = new Vector3(parent.transform.position.x + parent.TopMid.x, parent.transform.position.y + parent.TopMid.y, transform.position.z); break;
                case Anchor.Top_Right: pos = new Vector3(parent.transform.position.x + parent.TopRight.x, parent.transform.position.y + parent.TopRight.y, transform.position.z); break;
                case Anchor.Left: pos = new Vector3(parent.transform.position.x + parent.Left.x, parent.transform.position.y+ parent.Left.y, transform.position.z); break;
                case Anchor.Right: pos = new Vector3(parent.transform.position.x + parent.Right.x, parent.transform.position.y + parent.Right.y, transform.position.z); break;
                case Anchor.Bot_Left: pos = new Vector3(parent.transform.position.x + parent.BotLeft.x, parent.transform.position.y + parent.BotLeft.y, transform.position.z); break;
                    case Anchor.Bot_Centre: pos = new Vector3(parent.transform.position.x + parent.BotMid.x, parent.transform.position.y + parent.BotMid.y, transform.position.z); break;
                case Anchor.Bot_Right: pos = new Vector3(parent.transform.position.x + parent.BotRight.x, parent.transform.position.y+parent.BotRight.y, transform.position.z);  break;
                case Anchor.Centre: pos = new Vector3(parent.transform.position.x + parent.Mid.x, parent.transform.position.y + parent.Mid.y, transform.position.z); break;
                // Arbitrary keeps the current position, so only the offset below moves the object.
                case Anchor.Arbitrary:
                default: pos = transform.position;  break;
            }
        }
        else
        {
            switch(anchor)
            {
                // Camera anchors use half the camera's width and height around its position, e.g.
                // Top_Left is (camPos.x - width/2, camPos.y + height/2).
                case Anchor.Top_Left: pos = new Vector3(camPos.x - uiCam.width/2f, camPos.y + uiCam.height/2f, transform.position.z); break;
                case Anchor.Top_Centre: pos = new Vector3(camPos.x, camPos.y + uiCam.height/2f, transform.position.z); break;
                case Anchor.Top_Right: pos = new Vector3(camPos.x + uiCam.width/2f, camPos.y + uiCam.height/2f, transform.position.z); break;
                case Anchor.Left: pos = new Vector3(camPos.x - uiCam.width/2f, camPos.y, transform.position.z); break;
                case Anchor.Right: pos = new Vector3(camPos.x + uiCam.width/2f, camPos.y, transform.position.z); break;
                case Anchor.Bot_Left: pos = new Vector3(camPos.x - uiCam.width/2f, camPos.y - uiCam.height/2f, transform.position.z); break;
                case Anchor.Bot_Centre: pos = new Vector3(camPos.x, camPos.y - uiCam.height/2f, transform.position.z); break;
                case Anchor.Bot_Right: pos = new Vector3(camPos.x + uiCam.width/2f, camPos.y - uiCam.height/2f, transform.position.z); break;
                case Anchor.Centre: pos = new Vector3(camPos.x, camPos.y, transform.position.z); break;
                case Anchor.Arbitrary:
                default: pos = transform.position;  break;
            }
        }
        
        transform.position = pos;
        
        // A zero offset skips the conversion entirely.
        if(offset!=Vector2.zero)
        {
            Vector3 newPos = transform.position;
            switch(offsetX)
            {
                // E.g. offset.x 1 in CM with dpc 50 moves the object 50 units right.
                case Units.CM: newPos.x += (offset.x * Utilities.dpc); break;
                case Units.Inches: newPos.x += (offset.x * Utilities.dpi); break;
                case Units.Scaled_Pixels: newPos.x += (offset.x * Utilities.scale); break;
                case Units.ScreenHeight: newPos.x += (offset.x * Utilities.heightP); break;
                case Units.ScreenWidth: newPos.x += (offset.x * Utilities.widthP); break;
                case Units.Pixels:
                default: newPos.x += offset.x; break;
            }
            switch(offsetY)
            {
                case Units.CM: newPos.y += offset.y * Utilities.dpc; break;
                case Units.Inches: newPos.y += (offset.y * Utilities.dpi); break;
                case Units.Scaled_Pixels: newPos.y += (offset.y * Utilities.scale); break;
                case Units.ScreenHeight: newPos.y += (offset.y * Utilities.heightP); break;
                case Units.ScreenWidth: newPos.y += (offset.y * Utilities.widthP); break;
                case Units.Pixels:
                default: newPos.y += offset.y; break;
            }
            transform.position = newPos;
        }
    }
    
    public void FontRegenerated()
    {
        // The UV array is sized to the current mesh UV count, so the vertex layout from ChangeText
        // is kept.
        u = new Vector2[mesh.uv.Length];
        int uindex = 0;
        CharacterInfo c;
        // Glyphs are re-requested at fontSize before reading their new UV rectangles.
        font.RequestCharactersInTexture(fontLetters, fontSize);
        foreach(char ch in fontLetters)
        {
            if(font.GetCharacterInfo(ch, out c, fontSize))
            {
                // Only entries already built by ChangeText are updated; layout metrics such as
                // width and toNext are left unchanged.
                if(characters.ContainsKey(ch))
                {
                    Rect uv = c.uv;
                    
                    if(c.flipped)
                    {
                        characters[ch].uvs[0] = new Vector2(uv.x+uv.width, uv.y);
                        characters[ch].uvs[1] = new Vector2(uv.x, uv.y);
                        characters[ch].uvs[2] = new Vector2(uv.x+uv.width, uv.y+uv.height);
                        characters[ch].uvs[3] = new Vector2(uv.x, uv.y+uv.height);
                    }
                    
                    else
                    {
                        characters[ch].uvs[0] = new Vector2(uv.x, uv.y+uv.height);
                        characters[ch].uvs[1] = new Vector2(uv.x, uv.y);
                        characters[ch].uvs[2] = new Vector2(uv.x+uv.width, uv.y+uv.height);
                        characters[ch].uvs[3] = new Vector2(uv.x+uv.width, uv.y);
                    }
                }
            }
        }
        // Walks text in order with the same dictionary filter as GenerateLine, so the UVs land on
        // the same quads in the same order.
        foreach(char ch in text)
        {
            if(characters.ContainsKey(ch))
            {
                // Stops writing once a full quad would no longer fit in u.
                if(uindex+3 < u.Length)
                {
                    u[uindex] = characters[ch].uvs[0];
                    u[uindex+1] = characters[ch].uvs[1];
                    u[uindex+2] = characters[ch].uvs[2];
                    u[uindex+3] = characters[ch].uvs[3];
                    uindex+=4;
                }
            }
        }
        mesh.uv = u;
    }
    
    public virtual void ChangeText(string newText)
    {
        // The mesh is cleared first so the old vertex data does not remain while the new buffers
        // are built.
        mesh.Clear();
        characters.Clear();
        text = newText;
        
        // E.g. "Hi 0" gives distinct "Hi 0", whitespace removed "Hi0", then "Hi00"; the repeated
        // '0' is skipped later by the ContainsKey check.
        char[] charArray = text.Distinct().ToArray();
        string keysString = new string(charArray);
        fontLetters = Regex.Replace(keysString, @"\s+", string.Empty);
        fontLetters += zero;
        
        font.RequestCharactersInTexture(fontLetters, fontSize);
        
        index = 0;
        tindex = 0;
        line = 0;
        
        float maxHeight = 0;
        float maxYOffset = 0;
        
        CharacterInfo c;
        // The two branches differ only in whether glyph info is read with a size.
        if (fontSize == 0)
        {
 
            // The '0' glyph gives the reference height and top that every character's size and
            // vertical place are divided by.
            if (font.GetCharacterInfo(zero, out c))
            {
                maxHeight = -c.vert.height;
                maxYOffset = c.vert.y;
            }
 
            foreach (char ch in fontLetters)
            {
                if (font.GetCharacterInfo(ch, out c))
                {
                    if (!characters.ContainsKey(ch))
                    {
                        CharInfo ci = new CharInfo();
                        
                        // A glyph as tall as '0' gets charHeight equal to height; one twice as
                        // tall gets twice height.
                        ci.charHeight = (height) * (-c.vert.height / maxHeight);
 
                        // Width follows the glyph's own aspect ratio at the scaled height.
                        float charAspect = c.vert.width / -c.vert.height;
                        ci.width = charAspect*ci.charHeight;
 
                        // Advance and left bearing are scaled by the same factor as the width,
                        // e.g. advance 10, vert.width 8 and width 16 give toNext 20.
                        ci.toNext = (c.width / c.vert.width) * ci.width;
                        ci.xOffset = (c.vert.x / c.vert.width) * ci.width;
 
                        // Vertical shift of the glyph's top relative to the top of '0', in the
                        // same scale; a glyph whose vert.y equals that of '0' gets 0.
                        ci.charY = -height * ((-c.vert.y + maxYOffset) / maxHeight);
 
                        Rect uv = c.uv;
                        
                        // flipped face, just recall the rect coords to flip the UVs
                        if(c.flipped)
                        {
                            ci.uvs[0] = new Vector2(uv.x+uv.width, uv.y);
                            ci.uvs[1] = new Vector2(uv.x, uv.y);
                            ci.uvs[2] = new Vector2(uv.x+uv.width, uv.y+uv.height);
                            ci.uvs[3] = new Vector2(uv.x, uv.y+uv.height);
                        }
                        
                        else
                        {
                            // Corner order top-left, bottom-left, top-right, bottom-right matches
                            // the vertex order GenerateLine writes.
                            ci.uvs[0] = new Vector2(uv.x, uv.y+uv.height);
                            ci.uvs[1] = new Vector2(uv.x, uv.y);
                            ci.uvs[2] = new Vector2(uv.x+uv.width, uv.y+uv.height);
                            ci.uvs[3] = new Vector2(uv.x+uv.width, uv.y);
                        }
 
                        characters.Add(ch, ci);
                    }
                }
            }
        }
        else
        {
            // Same measurements as above, with glyphs read at fontSize.
            if(font.GetCharacterInfo(zero, out c, fontSize))
            {
                maxHeight = -c.vert.height;
                maxYOffset = c.vert.y;
            }
            
            foreach(char ch in fontLetters)
            {
                if(font.GetCharacterInfo(ch, out c, fontSize))
                {
                    if(!characters.ContainsKey(ch))
                    {
                        CharInfo ci = new CharInfo();
                        
                        ci.charHeight = (height) * (-c.vert.height / maxHeight);
 
                        float charAspect = c.vert.width / -c.vert.height;
                        ci.width = charAspect*ci.charHeight;
 
                        ci.toNext = (c.width / c.vert.width) * ci.width;
                        ci.xOffset = (c.vert.x / c.vert.width) * ci.width;
 
                        ci.charY = -height * ((-c.vert.y + maxYOffset) / maxHeight);
 
                        Rect uv = c.uv;
                        
                        // flipped face, just recall the rect coords to flip the UVs
                        if(c.flipped)
                        {
                            ci.uvs[0] = new Vector2(uv.x+uv.width, uv.y);
                            ci.uvs[1] = new Vector2(uv.x, uv.y);
                            ci.uvs[2] = new Vector2(uv.x+uv.width, uv.y+uv.height);
                            ci.uvs[3] = new Vector2(uv.x, uv.y+uv.height);
                        }
                        else
                        {
                            ci.uvs[0] = new Vector2(uv.x, uv.y+uv.height);
                            ci.uvs[1] = new Vector2(uv.x, uv.y);
                            ci.uvs[2] = new Vector2(uv.x+uv.width, uv.y+uv.height);
                            ci.uvs[3] = new Vector2(uv.x+uv.width, uv.y);
                        }
 
                        characters.Add(ch, ci);
                    }
                }
            }   
        }
                
        // Sized for every character of text, although only characters found in the dictionary are
        // written.
        v = new Vector3[text.Length * 4];
        t = new int[text.Length * 6];
        u = new Vector2[text.Length * 4];
        
        List<Line> lines = new List<Line>();
        
        if(wrap)
        {
            Line currentLine = new Line();
            //split lines up
            string[] seperateLines = text.Split('\n');
            foreach(string sLine in seperateLines)
            {
                // Words are split on single spaces only, so consecutive spaces give empty words
                // that still add a space width.
                string[] words = sLine.Split(' ');
                float length = 0f;
                bool firstWord = true;
                List<string> wordList = new List<string>();
                foreach(string word in words)
                {
                    //get widths of words
                    float wordWidth = 0;
                    foreach(char c1 in word)
                    {
                        if(characters.ContainsKey(c1))
                        {
                            wordWidth += characters[c1].toNext;
                        }
                    }
                    // length holds the widths of the words placed so far plus height/2 after each,
                    // so it includes one trailing space.
                    length += wordWidth;
                    //if the length exceeds limit move onto next line
                    if(length > maxWidth && !firstWord)
                    {
                        currentLine.words = wordList.ToArray();
                        currentLine.yStart = line*lineGap;
                        switch(alignment)
                        {
                            case Alignment.Middle:
                                // length minus wordWidth is the finished line's width including
                                // its trailing space, e.g. maxWidth 100, word widths 50 and 45,
                                // height 20: the break sees 105, the line is 60 wide and Middle
                                // gives xStart 50 - 30 = 20.
                                currentLine.xStart = (maxWidth/2f - (length-wordWidth)/2f);
                                break;
                            case Alignment.Right:
                                currentLine.xStart = (maxWidth - (length-wordWidth));
                                break;
                            case Alignment.Left:
                            default:
                                currentLine.xStart = 0;
                                break;
                        }
                        lines.Add(currentLine);
                        currentLine = new Line();
                        line++;
                        wordList.Clear();
                        // The new line starts with the word that did not fit.
                        length = wordWidth;
                    }
                    
                    wordList.Add(word);
                    length += height/2f;
                    firstWord = false;
                }
                // Closes the last line of each newline-separated paragraph; in the example above
                // the last line is 45 + 10 = 55 wide, so Middle gives xStart 22.5.
                currentLine.words = wordList.ToArray();
                currentLine.yStart = line*lineGap;
                switch(alignment)
                {
                    case Alignment.Middle:
                        currentLine.xStart = (maxWidth/2f - length/2f);
                        break;
                    case Alignment.Right:
                        currentLine.xStart = (maxWidth - length);
                        break;
                    case Alignment.Left:
                    default:
                        currentLine.xStart = 0;
                        break;
                }
                lines.Add(currentLine);
                currentLine = new Line();
                line++;
            }
            
            // yOffset is in units of height, e.g. Centre with 3 lines and lineGap 1 gives -((2 +
            // 1) / 2) = -1.5, which GenerateLine turns into a shift up of 1.5 heights; wrapped
            // text uses maxWidth as the box width.
            switch(pivot)
            {
                case Pivot.Top_Centre: xOffset = -maxWidth/2f; break;
                case Pivot.Top_Right: xOffset = -maxWidth; break;
                case Pivot.Left: yOffset = -(((line-1)*lineGap+1)/2f); break;
                case Pivot.Centre:
                    yOffset = -(((line-1)*lineGap+1)/2f);
                    xOffset = -maxWidth/2f;
                    break;
                case Pivot.Right:
                    yOffset = -(((line-1)*lineGap+1)/2f);
                    xOffset = -maxWidth;
                    break;
                case Pivot.Bot_Left: yOffset = -((line-1)*lineGap+1); break;
                case Pivot.Bot_Centre:
                    yOffset = -((line-1)*lineGap+1);
                    xOffset = -maxWidth/2f;
                    break;
                case Pivot.Bot_Right:
                    yOffset = -((line-1)*lineGap+1);
                    xOffset = -maxWidth;
                    break;
                
                case Pivot.Top_Left:
                default:
                    break;
            }
        }
        else
        {
            // Without wrapping each newline-separated piece becomes exactly one line.
            string[] seperateLines = text.Split('\n');
            float maxLength = 0;
            line = 0;
            foreach(string sLine in seperateLines)
            {
                Line l = new Line();
                List<string> wordList = new List<string>();
                float lineLength = 0f;
               
                string[] words = sLine.Split(' ');
                for(var i = 0; i < words.Length; i++)
                {
                    string word  = words[i];
                    foreach(char c1 in word)
                    {
                        if(characters.ContainsKey(c1))
                        {
                            lineLength += characters[c1].toNext;
                        }
                    }
                    wordList.Add(words[i]);
                    // Space width is added only between words, not after the last word of a line.
                    if(i < words.Length-1)
                    {
                        lineLength += height/2f;
                    }
                }
                if(lineLength > maxLength)
                {
                    maxLength = lineLength;
                }
                l.words = wordList.ToArray();
                l.length = lineLength;
                l.yStart = line * lineGap;
                lines.Add(l);
                line++;
            }
            
            // maxWidth is overwritten with the longest line, so later SetWidth calls scale that
            // value.
            maxWidth = maxLength;
            
            // Left leaves each line's xStart as it was when the Line was created.
            switch(alignment)
            {
                case Alignment.Middle:
                    foreach(Line l1 in lines)
                    {
                        l1.xStart = (maxLength-l1.length)/2f;
                    }
                    break;
                case Alignment.Right:
                    foreach(Line l1 in lines)
                    {
                        l1.xStart = maxLength - l1.length;
                    }
                    break;
                case Alignment.Left:
                default:
                    break;
            }
            
            // Same pivot offsets as the wrapped case, measured against the longest line instead of
            // maxWidth.
            switch(pivot)
            {
                case Pivot.Top_Centre: xOffset = -maxLength/2f; break;
                case Pivot.Top_Right: xOffset = -maxLength; break;
                case Pivot.Left: yOffset = -(((line-1)*lineGap+1)/2f); break;
                case Pivot.Centre:
                    yOffset = -(((line-1)*lineGap+1)/2f);
                    xOffset = -maxLength/2f;
                    break;
                case Pivot.Right:
                    yOffset = -(((line-1)*lineGap+1)/2f);
                    xOffset = -maxLength;
                    break;
                case Pivot.Bot_Left: yOffset = -((line-1)*lineGap+1); break;
                case Pivot.Bot_Centre:
                    yOffset = -((line-1)*lineGap+1);
                    xOffset = -maxLength/2f;
                    break;
                case Pivot.Bot_Right:
                    yOffset = -((line-1)*lineGap+1);
                    xOffset = -maxLength;
                    break;
                
                case Pivot.Top_Left:
                default:
                    break;
            }
        }
        // Lines are written in order; the index and tindex cursors keep advancing across lines.
        foreach(Line l in lines)
        {
            GenerateLine(l.words, l.xStart, l.yStart);
        }
        
        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // current vertex count.
        mesh.Clear();
        mesh.vertices = v;
        mesh.uv = u;
        mesh.triangles = t;
        
        meshFilter.mesh = mesh;
    }
    
    /// <summary>
    /// Appends quads for one line starting at x = xStart; vertical place is charY minus (yOffset +
    /// yStart) * height.
    /// </summary>
    public virtual void GenerateLine(string[] words, float xStart, float yStart)
    {
        float length = xStart;
        foreach(string word in words)
        {
            foreach(char c1 in word)
            {
                if(characters.ContainsKey(c1))
                {
                    CharInfo ci = characters[c1];
                    // Just quads with overlapping vertices
                    v[index] =    new Vector3(xOffset + length + ci.xOffset,		    ci.charY - (yOffset+yStart)*height,					0);
                    // Bottom vertices sit charHeight below the glyph's top.
                    v[index+1] =  new Vector3(xOffset + length + ci.xOffset,		    ci.charY - (yOffset+yStart)*height - ci.charHeight, 0);
                    v[index+2] =  new Vector3(xOffset + length + ci.width + ci.xOffset, ci.charY - (yOffset+yStart)*height,					0);
                    v[index+3] =  new Vector3(xOffset + length + ci.width + ci.xOffset, ci.charY - (yOffset+yStart)*height - ci.charHeight, 0);
 
                    u[index] = characters[c1].uvs[0];
                    u[index+1] = characters[c1].uvs[1];
                    u[index+2] = characters[c1].uvs[2];
                    u[index+3] = characters[c1].uvs[3];
 
                    // Two triangles (0, 2, 3) and (3, 1, 0) cover each quad.
                    t[tindex] = index;
                    t[tindex + 1] = index + 2;
                    t[tindex + 2] = index + 3;
 
                    t[tindex + 3] = index + 3;
                    t[tindex + 4] = index + 1;
                    t[tindex + 5] = index;
 
                    length += ci.toNext;
                    index += 4;
                    tindex += 6;
                }
            }
            // Each word is followed by a height/2 advance, matching the space width used when
            // measuring lines.
            length += height/2f;
        }
    }
}
