// A small stand-in for the SimpleJSON library, written from this project's callers: objects
// keep insertion order, value nodes keep their text, and doubles are written so they read back
// unchanged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return null; }
            // Setting a key on a node that is not an object throws in this stub, while
            // SimpleJSON's base setter does nothing.
            set { throw new InvalidOperationException("not a JSON object"); }
        }
        public virtual JSONNode this[int i] { get { return null; } }
        public virtual int Count { get { return 0; } }
        public virtual void Add(string key, JSONNode item)
        {
            // Add throws here on a value node, while SimpleJSON's base Add does nothing.
            throw new InvalidOperationException("not a JSON object or array");
        }
        public void Add(JSONNode item) { Add(null, item); }
        public virtual bool ContainsKey(string key) { return false; }

        public double AsDouble
        {
            get
            {
                // In this stub, text that is not a number, or a node that is not a value, makes
                // this throw, while SimpleJSON returns 0.
                return double.Parse(((JSONData)this).text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
        // Through double, so "3.0" or "3e2" style text also reads.
        public int AsInt { get { return (int)AsDouble; } }
        public string Value { get { return ((JSONData)this).text; } }

        public static implicit operator JSONNode(int v)
        {
            return new JSONData(v.ToString(CultureInfo.InvariantCulture), false);
        }
        public static implicit operator JSONNode(double v)
        {
            string s = v.ToString("R", CultureInfo.InvariantCulture);
            // "R" misses the round trip for a few values on .NET Framework and Mono; G17 never does.
            if (double.Parse(s, CultureInfo.InvariantCulture) != v)
            {
                s = v.ToString("G17", CultureInfo.InvariantCulture);
            }
            return new JSONData(s, false);
        }
        public static implicit operator JSONNode(string v)
        {
            return new JSONData(v, true);
        }

        internal abstract void Write(StringBuilder sb);
        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        public static JSONNode Parse(string s)
        {
            int i = 0;
            return ParseValue(s, ref i);
        }
        private static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) { i++; }
        }
        private static JSONNode ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            char c = s[i];
            if (c == '{' || c == '[')
            {
                JSONNode n = c == '{' ? (JSONNode)new JSONClass() : new JSONArray();
                char end = c == '{' ? '}' : ']';
                i++;
                SkipSpace(s, ref i);
                if (s[i] == end) { i++; return n; }
                while (true)
                {
                    string key = null;
                    if (c == '{')
                    {
                        SkipSpace(s, ref i);
                        key = ParseString(s, ref i);
                        SkipSpace(s, ref i);
                        i++; // ':'
                    }
                    n.Add(key, ParseValue(s, ref i));
                    SkipSpace(s, ref i);
                    // Either ',' or the closing bracket.
                    if (s[i++] == end) { return n; }
                }
            }
            if (c == '"') { return new JSONData(ParseString(s, ref i), true); }
            // Numbers, true, false and null keep their text as it is.
            int start = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) { i++; }
            return new JSONData(s.Substring(start, i - start), false);
        }
        private static string ParseString(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++;
            while (s[i] != '"')
            {
                char c = s[i++];
                if (c == '\\')
                {
                    c = s[i++];
                    switch (c)
                    {
                        case 'b': c = '\b'; break;
                        case 'f': c = '\f'; break;
                        case 'n': c = '\n'; break;
                        case 'r': c = '\r'; break;
                        case 't': c = '\t'; break;
                        case 'u': c = (char)Convert.ToInt32(s.Substring(i, 4), 16); i += 4; break;
                    } // '"', '\\' and '/' stand for themselves
                }
                sb.Append(c);
            }
            i++;
            return sb.ToString();
        }

        public int Compare(JSONNode other, StringBuilder sb)
        {
            return Compare(other, sb, "");
        }
        private static int Diff(StringBuilder sb, string path, string msg)
        {
            sb.AppendLine((path.Length == 0 ? "(root)" : path) + ": " + msg);
            return 1;
        }
        private static string Brief(JSONNode n)
        {
            return n is JSONData ? n.ToString() : n is JSONClass ? "object" : "array";
        }
        private int Compare(JSONNode other, StringBuilder sb, string path)
        {
            if (other == null) { return Diff(sb, path, "missing"); }
            var a = this as JSONData;
            var b = other as JSONData;
            if (a != null || b != null)
            {
                if (a != null && b != null && a.Same(b)) { return 0; }
                return Diff(sb, path, Brief(this) + " != " + Brief(other));
            }
            int n = 0;
            var c = this as JSONClass;
            var d = other as JSONClass;
            if (c != null && d != null)
            {
                foreach (var k in c.keys)
                {
                    n += c.map[k].Compare(d[k], sb, path.Length == 0 ? k : path + "." + k);
                }
                foreach (var k in d.keys)
                {
                    if (!c.map.ContainsKey(k))
                    {
                        n += Diff(sb, path.Length == 0 ? k : path + "." + k, "extra");
                    }
                }
                return n;
            }
            // An array is matched by position, also against an object keyed "0","1",... as a
            // typed array is written by JavaScript.
            for (int i = 0; i < Math.Max(Count, other.Count); i++)
            {
                string p = path + "[" + i + "]";
                if (i >= Count) { n += Diff(sb, p, "extra"); }
                else { n += this[i].Compare(i < other.Count ? other[i] : null, sb, p); }
            }
            return n;
        }
    }

    public class JSONClass : JSONNode
    {
        // Keys are kept in insertion order so that this[int] reads an object like an array.
        internal List<string> keys = new List<string>();
        internal Dictionary<string, JSONNode> map = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            // A missing key gives null in this stub. SimpleJSON gives a placeholder node that
            // compares equal to null, so a chained lookup such as json["a"]["b"] works there but
            // throws here.
            get { return map.TryGetValue(key, out var n) ? n : null; }
            set { Add(key, value); }
        }
        public override JSONNode this[int i] { get { return map[keys[i]]; } }
        public override int Count { get { return keys.Count; } }
        public override void Add(string key, JSONNode item)
        {
            if (!map.ContainsKey(key)) { keys.Add(key); }
            map[key] = item;
        }
        public override bool ContainsKey(string key) { return map.ContainsKey(key); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0) { sb.Append(','); }
                JSONData.Quote(sb, keys[i]);
                sb.Append(':');
                map[keys[i]].Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int i] { get { return list[i]; } }
        public override int Count { get { return list.Count; } }
        // The key is ignored: an array only appends.
        public override void Add(string key, JSONNode item) { list.Add(item); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) { sb.Append(','); }
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONData : JSONNode
    {
        internal string text;
        internal bool quoted;

        public JSONData(string text, bool quoted)
        {
            this.text = text;
            this.quoted = quoted;
        }

        // Equal text, or numbers of equal value (JavaScript writes 1e-5 where .NET writes 1E-05).
        internal bool Same(JSONData o)
        {
            return text == o.text
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                && double.TryParse(o.text, NumberStyles.Float, CultureInfo.InvariantCulture, out var y)
                && x == y;
        }

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') { sb.Append('\\').Append(c); }
                else if (c < ' ') { sb.Append("\\u").Append(((int)c).ToString("x4")); }
                else { sb.Append(c); }
            }
            sb.Append('"');
        }
        internal override void Write(StringBuilder sb)
        {
            if (quoted) { Quote(sb, text); }
            else { sb.Append(text); }
        }
    }
}
