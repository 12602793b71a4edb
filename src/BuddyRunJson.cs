/*
 * Parses JSON text into a tree of JsonObject nodes and can write that tree back out as
 * tab-indented text. JsonTextParser moves a cursor (curPos) through the string. NextCharacter
 * skips whitespace and colons, and the recursive ParseObjCollection and ParseArrayObject look at
 * the first character of each value to pick a leaf parser for strings, numbers or bare literals.
 * Objects keep their children in a dictionary keyed by name and arrays keep them in a list; every
 * node has a depth that ToString turns into leading tabs, and Add sets it to the parent's depth +
 * 1. BuddyRunJson exposes one lazily created parser, whose Parse returns null for empty input,
 * "null", a root not starting with '{' or '[', or a failed nested parse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Json Mess collection class
/// <summary>
/// Leaf node; the parser stores a string for quoted text and bare literals and a double for
/// numbers, and array elements may have an empty name.
/// </summary>
public class JsonObject
{
    public string name = string.Empty;
    public object val;
    /// <summary>
    /// Number of tabs ToString writes before this node.
    /// </summary>
    public int depth = 0;

    public JsonObject(string _name)
    {
        name = _name;
    }

    public JsonObject(string _name, object _val)
    {
        name = _name;
        val = _val;
    }

    public object GetValue() { return val; }

    /// <summary>
    /// Only string values are quoted; anything else uses its own ToString, so name "hp", val 10.0
    /// at depth 1 prints as a tab followed by "hp" : 10.
    /// </summary>
    public override string ToString()
    {
        string tab = string.Empty;
        for (int i = 0; i < depth; i++)
            tab += "\t";

        string value = tab;
        if (!string.IsNullOrEmpty(name))
            value += "\"" + name + "\" : ";

        if (val is string)
            return value + "\"" + val + "\"";

        return value + val;
    }
}

public class JsonObjectCollection : JsonObject
{
    protected Dictionary<string, JsonObject> collection = new Dictionary<string, JsonObject>();
    public JsonObjectCollection(string _name) : base(_name) { }

    public JsonObject GetObject(string _name)
    {
        if (collection == null) { Debug.LogWarning("return null json object: " + _name + ". colleciton is null"); return null; }

        if (collection.ContainsKey(_name))
        {
            return collection[_name];
        }

        return null;
    }

    public void RemoveAll() { collection.Clear(); }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a repeated name, so a JSON object with a
    /// duplicate key fails there. Only obj's own depth changes, and children added earlier keep
    /// depths based on its old value, which is why the parser sets a collection's depth before
    /// filling it.
    /// </summary>
    public void Add(JsonObject obj)
    {
        collection.Add(obj.name, obj);
        obj.depth = depth + 1;
    }



    /// <summary>
    /// num tracks the position because dictionary enumeration has no index, so every entry but the
    /// last gets a comma; {"a":1} at depth 0 prints as "{", a tab plus "a" : 1, then "}" on
    /// separate lines.
    /// </summary>
    public override string ToString()
    {
        string result = string.Empty;
        for (int i = 0; i < depth; ++i)
        {
            result += "\t";
        }

        if (!string.IsNullOrEmpty(name))
            result += "\"" + name + "\" : ";
        result += "{\n";

        int num = 0;
        foreach (var _pair in collection)
        {
            result += _pair.Value.ToString();
            if (num != collection.Count - 1)
            {
                result += ",";
            }
            result += "\n";

            ++num;
        }

        for (int i = 0; i < depth; ++i)
        {
            result += "\t";
        }
        result += "}";

        return result;
    }
}

public class JsonArrayCollection : JsonObject
{
    public List<JsonObject> list = new List<JsonObject>();

    public JsonArrayCollection(string _name) : base(_name) { }

    public int GetCount() { return list.Count; }

    /// <summary>
    /// An index outside 0..Count-1 logs an error and returns null rather than throwing.
    /// </summary>
    public JsonObject GetObject(int idx)
    {
        if (list == null || idx < 0 || idx >= list.Count) { Debug.LogError("Overflow index: " + idx); return null; }

        return list[idx];
    }

    public void Add(JsonObject subObj)
    {
        list.Add(subObj);
        subObj.depth = depth + 1;
    }

    public void Insert(int idx, JsonObject subObj)
    {
        list.Insert(idx, subObj);
        subObj.depth = depth + 1;
    }

	/// <summary>
	/// Linear search returning the index and element of the first element whose name matches, or -1
	/// and null.
	/// </summary>
	public int Find(string findName, out JsonObject jsonObj)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (string.Compare(findName, list[i].name) == 0)
			{
				jsonObj = list[i];
				return i;
			}
		}

		jsonObj = null;
		return -1;
	}

    public void Remove(JsonObject jsonObj) { list.Remove(jsonObj); }

    public void RemoveAt(int idx) { list.RemoveAt(idx); }

    public void RemoveAll() { list.Clear(); }

    /// <summary>
    /// At depth 0 only "[" is written; a nested array always writes its name, so an unnamed array
    /// inside an array prints as "" : [.
    /// </summary>
    public override string ToString()
    {
        string result = string.Empty;
        for (int i = 0; i < depth; ++i) result += "\t";
        
        if ( depth != 0 )
            result += "\"" + name + "\" : [\n";
        else
			result = "[\n";

        for (int i = 0; i < list.Count; ++i)
        {
            JsonObject subObj = list[i];

            result += subObj.ToString();
            if (i != (list.Count - 1))
            {
                result += ",";
            }
            result += "\n";
        }

        for (int i = 0; i < depth; ++i) { result += "\t"; }
        result += "]";

        return result;
    }
}
#endregion

#region Json Text Parser class
/// <summary>
/// All parse state (cursor, buffer, current token, depth) lives in fields, so an instance runs one
/// Parse at a time.
/// </summary>
public class JsonTextParser
{
    public enum Exception
    {
        NotCompleteJson,    // 다 파싱 못했음
        InvalidJson,    // 유효하지 않은 json
        Parsing,    // 파싱 중
        ParseComplete,  // 파싱 완료    
    }

    const int MAX_TOKEN_SIZE = 255;  // Token 문자열 최대 size
    const int BUFFER_SIZE = 256;  // Token 문자열 최대 size + 1( '\0' )

    char[] buffer;  // json 파일 token 읽기용
    string json = string.Empty; // json file data
    private string token = string.Empty;
    private char nextChar;
    int tempIdx;    // 파싱 중 시점 idx 이다.

    private int jsonTotalLength; // json string 총 길이
    private int curPos; // 현재 파싱 중인 문자위치

    /// <summary>
    /// Number characters are those strictly between ',' and ':', which covers '-', '.', '/' and
    /// digits, and the exponent's 'e', 'E' and '+'.
    /// </summary>
    int numberMin = ',';
    int numberMax = ':';

    private Exception exception;    // 파싱 오류 발생 시 저장용

    // var info : JSON
    JsonObject rootObj = null;
    /// <summary>
    /// Incremented before each nested value is parsed and decremented afterwards, on the failure
    /// path as well.
    /// </summary>
    int depth = 0;

    public Exception GetLastException() { return exception; }

    public JsonObject Parse(string _json)
    {
        // The literal text "null" is treated like empty input.
        if (string.IsNullOrEmpty(_json) || string.Compare(_json, "null") == 0) return null;

        // The buffer is created once and reused by later Parse calls; the string and literal
        // parsers replace it with a larger array when a value is longer.
        if (buffer == null)
        {
            buffer = new char[BUFFER_SIZE];
            numberMin = ',';
            numberMax = ':';
        }

        curPos = 0;
        json = _json;
        jsonTotalLength = json.Length;
    
        depth = 0;
    
        NextCharacter();
        if (nextChar == '{')    // object check
        {
            rootObj = new JsonObjectCollection(string.Empty);
            rootObj.depth = depth;
            if (!ParseObjCollection(rootObj as JsonObjectCollection)) return null;
        }
        else if (nextChar == '[')   // array check
        {
            rootObj = new JsonArrayCollection(string.Empty);
            rootObj.depth = depth;
            if (!ParseArrayObject(rootObj as JsonArrayCollection)) return null;
        }
        else
        {
            return null;
        }
    
        return rootObj;
    }

    /// <summary>
    /// Entered with curPos just past '{'; each iteration reads one "key": value pair, and the loop
    /// ends at '}' or at any character other than ',' after a value.
    /// </summary>
    private bool ParseObjCollection(JsonObjectCollection obj)
    {
        token = string.Empty;

        do
        {
            JsonObject toks = null;

            NextCharacter();    // '{', ',' 값 다음부터 파싱한다
            // Closes an empty object, and also ends the loop after a trailing comma.
            if (nextChar == '}')
                return true;

            // Steps back so NextToken sees the key's opening quote.
            curPos--;

            if (!NextToken()) return false;

            // SkipSpace passes over the ':', so nextChar is the first character of the value.
            NextCharacter();    // :
            switch (nextChar)
            {
                // For strings curPos is already past the opening quote; the number and literal
                // cases step back because their first character belongs to the value.
                case '"':		depth++; toks = new JsonObject(token); toks.depth = depth; if (!ParseStringObject(toks)) { depth--; return false; } depth--; break;// 문자열
                case '-':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':		curPos--; depth++; toks = new JsonObject(token); toks.depth = depth; if (!ParseNumberObject(toks)) { depth--; return false; } depth--; break;// 숫자
                case 'F':
                case 'N':
                case 'T':
                case 'f':
                case 'n':
                case 't':		curPos--; depth++; toks = new JsonObject(token); toks.depth = depth; if (!ParseSyntaxObject(toks)) { depth--; return false; } depth--; break;    // 문자열 리터럴
                case '{':		depth++; toks = new JsonObjectCollection(token); toks.depth = depth; if (!ParseObjCollection(toks as JsonObjectCollection)) { depth--; return false; } depth--; break; // Object들 파싱
                case '[':		depth++; toks = new JsonArrayCollection(token); toks.depth = depth; if (!ParseArrayObject(toks as JsonArrayCollection)) { depth--; return false; } depth--; break; // Array 파싱
                
                // An unrecognised first character adds no entry.
                default:        break;
            }

            if (toks != null) { obj.Add(toks); }

            NextCharacter();    // ',' or '}'            
        } while (nextChar == ',');

        return true;
    }

    /// <summary>
    /// Stores the raw text up to the next ',', '}' or ']' as a string, so true is kept as the text
    /// "true", including any spaces before the separator; curPos stays on the separator for the
    /// caller to read.
    /// </summary>
    private bool ParseSyntaxObject(JsonObject obj)
    {
        for (int i = curPos; i < jsonTotalLength; ++i)
        {
            if (json[i] == ',' || json[i] == '}' || json[i] == ']')
            {
                tempIdx = i;
                break;
            }
        }

        if (tempIdx - curPos > buffer.Length) { buffer = new char[tempIdx - curPos]; }
        json.CopyTo(curPos, buffer, 0, tempIdx - curPos);
        obj.val = new string(buffer, 0, tempIdx - curPos);
        curPos = tempIdx;
        // This depth is replaced when the caller adds the object to its collection.
        obj.depth = depth + 1;
        
        return true;		
    }
    
    /// <summary>
    /// Entered just past the opening quote; finds the first quote not preceded by a backslash and
    /// keeps escapes verbatim, so a\"b is stored with its backslash, then moves curPos past the
    /// closing quote.
    /// </summary>
    private bool ParseStringObject(JsonObject obj)
    {
        tempIdx = curPos;
        do
        {
            tempIdx = json.IndexOf('"', tempIdx);
        
            if (json[tempIdx - 1] != '\\') break;
            ++tempIdx;
        } while (true);

        if (tempIdx - curPos > buffer.Length) { buffer = new char[tempIdx - curPos]; }
        json.CopyTo(curPos, buffer, 0, tempIdx - curPos);
        obj.val = new string(buffer, 0, tempIdx - curPos);
        curPos = tempIdx + 1;
        obj.depth = depth + 1;
        
        return true;		
    }
    
    /// <summary>
    /// Scans characters allowed in numbers; for -12.5e+3 followed by ',' the scan stops at ',', d
    /// becomes -12500 and curPos is left on ','.
    /// </summary>
    private bool ParseNumberObject(JsonObject obj)
    {
        tempIdx = curPos;
        while (((json[tempIdx] > numberMin) && (json[tempIdx] < numberMax)) || json[tempIdx] == 'e' || json[tempIdx] == 'E' || json[tempIdx] == '+')
        {
            tempIdx++;
        }
        
        json.CopyTo(curPos, buffer, 0, tempIdx - curPos);
        // The terminator is outside the length given to the string constructor below, so it is not
        // part of the parsed text.
        buffer[tempIdx - curPos] = '\0';

        double d;
        // The TryParse result is ignored, so text such as 1-2 leaves d at 0; invariant culture
        // makes '.' the decimal separator whatever the device locale.
        double.TryParse(new string(buffer, 0, tempIdx - curPos), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d);
        
        obj.val = d;
        curPos = tempIdx;
        obj.depth = depth + 1;
        
        return true;
    }
    
    /// <summary>
    /// Entered just past '['; isFirstToken lets ']' end the array only before any element has been
    /// added, which is how [] yields an empty list.
    /// </summary>
    private bool ParseArrayObject(JsonArrayCollection obj)
    {
        bool isFirstToken = true;
        
        token = string.Empty;
        do
        {
            JsonObject toks = null;
            
            NextCharacter();    // '[', ',' 값 다음부터 파싱한다
            
            switch (nextChar)
            {
                // Object elements get an empty name, and token is cleared so the key text read
                // earlier is not reused.
                case '{':		depth++; toks = new JsonObjectCollection(string.Empty); toks.depth = depth; if (!ParseObjCollection(toks as JsonObjectCollection)) { depth--; return false; } depth--; token = string.Empty; break;  // Object

                // A quoted element is read as a name followed by a value; one followed by ',' or ']'
                // is a plain string element.
                case '"':		curPos--; if (!NextToken()) return false; NextCharacter();
                    switch (nextChar)
                    {
                        case '"':		depth++; toks = new JsonObject(token); toks.depth = depth; if (!ParseStringObject(toks)) { depth--; return false; } depth--; break; // 문자열
                        case '-':
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':		curPos--; depth++; toks = new JsonObject(token); toks.depth = depth; if (!ParseNumberObject(toks)) { depth--; return false; } depth--; break;// 숫자
                        case '{':		depth++; toks = new JsonObjectCollection(token); toks.depth = depth; if (!ParseObjCollection(toks as JsonObjectCollection)) { depth--; return false; } depth--; break; // Objects        
                        case '[':       depth++; toks = new JsonArrayCollection(token); toks.depth = depth; if (!ParseArrayObject(toks as JsonArrayCollection)) { depth--; return false; } depth--; break; // Array
                        case ',':
                        // For ["x","y"], after x the next character is ',', which is put back so
                        // the NextCharacter at the end of the loop reads it again; the element is
                        // an unnamed string.
                        case ']':       curPos--; toks = new JsonObject(string.Empty, token); break; // 문자열 원소

                        default:        break;
                    }; break;
                case ']':       if (isFirstToken) { return true; }; break;

                // Any other first character, such as a digit or '-', is put back and read as a
                // number with an empty name.
                default:		curPos--; depth++; toks = new JsonObject(string.Empty); toks.depth = depth; if (!ParseNumberObject(toks)) { depth--; return false; } depth--; break;// 숫자
            }
            
            if (toks != null) { obj.Add(toks); isFirstToken = false; }
            
            NextCharacter();    // ',' or ']'            
        } while (nextChar == ',');
        
        return true;
    }

    /// <summary>
    /// Backspace, tab, newline, carriage return, space and ':' are skipped.
    /// </summary>
    private bool SkipSpace()
    {
        // Stops at the first character that is not skipped, leaving curPos on it.
        while (curPos < jsonTotalLength)
        {
            switch (json[curPos])
            {
                case '\b':
                case '\t':
                case '\n':
                case '\r':
                // Skipping ':' is how the key/value separator is consumed, so colons between
                // tokens are ignored.
                case ':':
                case ' ':
                    break;

                // A NUL character counts as the end of the input.
                case '\0':  // file end
                    // json 파일이 다 파싱되기 전에 끝나버림
                    exception = Exception.NotCompleteJson;
                    return false;

                default:    // space 아님            
                    return true;
            }
        
            curPos++;
        }
        
        // Running past the last character also reports NotCompleteJson.
        exception = Exception.NotCompleteJson;
        return false;
    }

    /// <summary>
    /// Returns the next non-space character and advances past it; on failure nextChar becomes '\0',
    /// which is not ',' and so ends the do-while loops in the parse methods.
    /// </summary>
    private void NextCharacter()
    {
        if (!SkipSpace())
        {
            Debug.Log("Failed skip space");
            nextChar = '\0';
            return;
        }

        nextChar = json[curPos++];
    }

    /// <summary>
    /// Needs a '"' after any whitespace, reads the text up to the next '"' into token without
    /// escape handling, and leaves curPos past the closing quote.
    /// </summary>
    private bool NextToken()
    {
        if (!SkipSpace()) { return false; }
    
        // First char is '"'
        if (json[curPos++] != '"')    // '"'
        {
            exception = Exception.InvalidJson;
            Debug.Log("Failed next token: " + json[curPos - 1]);
            return false;
        }

        tempIdx = json.IndexOf('"', curPos);
        json.CopyTo(curPos, buffer, 0, tempIdx - curPos);
        token = new string(buffer, 0, tempIdx - curPos);

        curPos = tempIdx + 1;
        return true;
    }
  
}
#endregion

/// <summary>
/// Every call goes through one parser created on first use, whose fields hold the state of the
/// parse in progress.
/// </summary>
public static class BuddyRunJson
{
    private static JsonTextParser _parser = null;
    private static JsonTextParser parser { get { if (_parser == null) _parser = new JsonTextParser(); ; return _parser; } }

    public static JsonObject Parse(string json)
    {
        JsonObject info = parser.Parse(json);
        return info;
    }
}
