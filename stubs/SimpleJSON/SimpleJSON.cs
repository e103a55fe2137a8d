// Stands in for SimpleJSON (namespace SimpleJSON): JSONNode, JSONClass (object), JSONArray, JSONData
// (string / number / bool / null value) and JSON.Parse. As in SimpleJSON, reading a missing key or
// index gives a node that equals null, whose Value is "" and whose AsInt/AsFloat/AsBool are 0/0/false;
// Value of a number or bool is its JSON text; ToString() writes the node as JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode : IEnumerable
	{
		/// <summary>
		/// In this stub a missing key on a node that is neither object nor array gives a
		/// JSONLazyCreator, so AsInt, AsFloat and AsBool read 0, 0 and false.
		/// </summary>
		public virtual JSONNode this[string key] { get { return new JSONLazyCreator(); } set { } }
		public virtual JSONNode this[int index] { get { return new JSONLazyCreator(); } set { } }
		public virtual string Value { get { return string.Empty; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Children { get { yield break; } }

		public virtual void Add(string key, JSONNode item) { }
		public virtual void Add(JSONNode item) { Add(null, item); }

		public virtual int AsInt
		{
			// Value is parsed as a double and then cut to an int, so "3.7" gives 3 and "1e3" gives
			// 1000. SimpleJSON parses with int.TryParse, so both give 0 there.
			get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public virtual float AsFloat
		{
			get { float f; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f; }
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}
		public virtual double AsDouble
		{
			get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0d; }
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}
		public virtual bool AsBool
		{
			// Text that is neither "true" nor "false" counts as true unless it is empty or "0".
			// SimpleJSON treats any other non-empty text as true, "0" included.
			get { bool b; return bool.TryParse(Value, out b) ? b : !string.IsNullOrEmpty(Value) && Value != "0"; }
			set { Value = value ? "true" : "false"; }
		}
		public virtual JSONClass AsObject { get { return this as JSONClass; } }
		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		public IEnumerator GetEnumerator() { foreach (JSONNode n in Children) yield return n; }

		internal abstract void Write(StringBuilder sb);

		public override string ToString()
		{
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }

		// A missing node (JSONLazyCreator) and a JSON null both equal null, as in SimpleJSON.
		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = ReferenceEquals(a, null) || a is JSONLazyCreator || (a is JSONData && ((JSONData)a).IsNull);
			if (b == null) return aNull;
			if (ReferenceEquals(a, b)) return true;
			var bn = b as JSONNode;
			if (!ReferenceEquals(bn, null) && aNull) return bn == null;
			return !aNull && a.Equals(b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static JSONNode Parse(string json) { return JSON.Parse(json); }
	}

	public class JSONClass : JSONNode
	{
		private readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();
		private readonly List<string> order = new List<string>();

		public override JSONNode this[string key]
		{
			get { JSONNode n; return dict.TryGetValue(key, out n) ? n : new JSONLazyCreator(this, key); }
			set { Add(key, value); }
		}
		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < order.Count ? dict[order[index]] : new JSONLazyCreator(); }
			set { if (index >= 0 && index < order.Count) dict[order[index]] = value; }
		}
		public override int Count { get { return dict.Count; } }
		public override IEnumerable<JSONNode> Children { get { foreach (string k in order) yield return dict[k]; } }
		public IEnumerable<string> Keys { get { return order; } }

		public override void Add(string key, JSONNode item)
		{
			if (key == null) key = Guid.NewGuid().ToString();
			if (!dict.ContainsKey(key)) order.Add(key);
			dict[key] = item;
		}

		public JSONNode Remove(string key)
		{
			JSONNode n;
			if (!dict.TryGetValue(key, out n)) return null;
			dict.Remove(key);
			order.Remove(key);
			return n;
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < order.Count; i++)
			{
				if (i > 0) sb.Append(',');
				JSONData.WriteString(sb, order[i]);
				sb.Append(':');
				dict[order[i]].Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> list = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < list.Count ? list[index] : new JSONLazyCreator(this, null); }
			set { if (index >= 0 && index < list.Count) list[index] = value; else list.Add(value); }
		}
		public override JSONNode this[string key] { get { return new JSONLazyCreator(this, null); } set { list.Add(value); } }
		public override int Count { get { return list.Count; } }
		public override IEnumerable<JSONNode> Children { get { return list; } }
		public override void Add(string key, JSONNode item) { list.Add(item); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0) sb.Append(',');
				list[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONData : JSONNode
	{
		private string data;
		private bool quoted;
		internal bool IsNull;

		public JSONData(string value) { data = value; quoted = true; IsNull = value == null; }
		public JSONData(float value) { AsFloat = value; }
		public JSONData(double value) { AsDouble = value; }
		public JSONData(int value) { AsInt = value; }
		public JSONData(bool value) { AsBool = value; }

		internal static JSONData Literal(string text)
		{
			return new JSONData(text) { quoted = false, IsNull = text == "null" };
		}

		public override string Value
		{
			get { return IsNull ? string.Empty : data; }
			set { data = value; IsNull = false; quoted = true; }
		}
		public override int AsInt { set { data = value.ToString(CultureInfo.InvariantCulture); quoted = false; IsNull = false; } }
		public override float AsFloat { set { data = value.ToString("R", CultureInfo.InvariantCulture); quoted = false; IsNull = false; } }
		public override double AsDouble { set { data = value.ToString("R", CultureInfo.InvariantCulture); quoted = false; IsNull = false; } }
		public override bool AsBool { set { data = value ? "true" : "false"; quoted = false; IsNull = false; } }

		internal override void Write(StringBuilder sb)
		{
			if (IsNull) sb.Append("null");
			else if (quoted) WriteString(sb, data);
			else sb.Append(data);
		}

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}

	/// <summary>What a missing key or index gives: equals null; setting a value through it adds the
	/// key to the object it came from.</summary>
	internal class JSONLazyCreator : JSONNode
	{
		private readonly JSONNode parent;
		private readonly string key;

		internal JSONLazyCreator() { }
		internal JSONLazyCreator(JSONNode parent, string key) { this.parent = parent; this.key = key; }

		public override string Value
		{
			get { return string.Empty; }
			set { if (parent != null) parent.Add(key, new JSONData(value)); }
		}

		internal override void Write(StringBuilder sb) { sb.Append("null"); }
	}

	public static class JSON
	{
		/// <summary>Reads JSON text; gives null for empty or unreadable text.</summary>
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrEmpty(text)) return null;
			int i = 0;
			try
			{
				JSONNode node = ReadValue(text, ref i);
				SkipWhite(text, ref i);
				return i == text.Length ? node : null;
			}
			catch (FormatException) { return null; }
		}

		private static void SkipWhite(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		private static char Next(string s, ref int i)
		{
			if (i >= s.Length) throw new FormatException("unexpected end");
			return s[i++];
		}

		private static JSONNode ReadValue(string s, ref int i)
		{
			SkipWhite(s, ref i);
			if (i >= s.Length) throw new FormatException("unexpected end");
			char c = s[i];
			if (c == '{')
			{
				var obj = new JSONClass();
				i++;
				SkipWhite(s, ref i);
				if (i < s.Length && s[i] == '}') { i++; return obj; }
				while (true)
				{
					SkipWhite(s, ref i);
					if (i >= s.Length || s[i] != '"') throw new FormatException("key expected");
					string key = ReadString(s, ref i);
					SkipWhite(s, ref i);
					if (Next(s, ref i) != ':') throw new FormatException("':' expected");
					obj.Add(key, ReadValue(s, ref i));
					SkipWhite(s, ref i);
					char d = Next(s, ref i);
					if (d == '}') return obj;
					if (d != ',') throw new FormatException("',' expected");
				}
			}
			if (c == '[')
			{
				var arr = new JSONArray();
				i++;
				SkipWhite(s, ref i);
				if (i < s.Length && s[i] == ']') { i++; return arr; }
				while (true)
				{
					arr.Add(ReadValue(s, ref i));
					SkipWhite(s, ref i);
					char d = Next(s, ref i);
					if (d == ']') return arr;
					if (d != ',') throw new FormatException("',' expected");
				}
			}
			if (c == '"') return new JSONData(ReadString(s, ref i));
			int start = i;
			while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.')) i++;
			string literal = s.Substring(start, i - start);
			double num;
			if (literal == "true" || literal == "false" || literal == "null"
				|| (literal.Length > 0 && double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out num)))
				return JSONData.Literal(literal);
			throw new FormatException("unexpected '" + c + "'");
		}

		private static string ReadString(string s, ref int i)
		{
			var sb = new StringBuilder();
			i++;
			while (true)
			{
				char c = Next(s, ref i);
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				c = Next(s, ref i);
				switch (c)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (i + 4 > s.Length) throw new FormatException("bad escape");
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
						i += 4;
						break;
					default: sb.Append(c); break;
				}
			}
		}
	}
}
