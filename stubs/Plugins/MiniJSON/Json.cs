// Stand-in for the MiniJSON plug-in: a plain JSON reader and writer.
// Objects read as Dictionary<string, object>, arrays as List<object>, integers as long and other
// numbers as double. Only the first value is read, so the NUL padding after a decrypted reply is
// ignored; text that is not JSON reads as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
	public static class Json
	{
		// '\\'の後の文字と、それが表す文字
		const string Escapes = "\"\\bfnrt";
		const string Escaped = "\"\\\b\f\n\r\t";

		public static object Deserialize(string json)
		{
			if (json == null) {
				return null;
			}
			try {
				return new Reader(json).ReadValue();
			} catch (FormatException) {
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		class Reader
		{
			string s;
			int pos;

			public Reader(string s)
			{
				this.s = s;
			}

			// 文字列の終わりは'\0'として読む（不正な値になる）
			char Peek()
			{
				while (pos < s.Length && char.IsWhiteSpace(s[pos])) {
					pos++;
				}
				return pos < s.Length ? s[pos] : '\0';
			}

			public object ReadValue()
			{
				char c = Peek();
				if (c == '{') {
					Dictionary<string, object> dic = new Dictionary<string, object>();
					ReadItems('}', () => {
						if (Peek() != '"') {
							throw new FormatException();
						}
						string key = ReadString();
						if (Peek() != ':') {
							throw new FormatException();
						}
						pos++;
						dic[key] = ReadValue();
					});
					return dic;
				}
				if (c == '[') {
					List<object> list = new List<object>();
					ReadItems(']', () => list.Add(ReadValue()));
					return list;
				}
				if (c == '"') {
					return ReadString();
				}
				foreach (string word in new string[] { "true", "false", "null" }) {
					if (string.CompareOrdinal(s, pos, word, 0, word.Length) == 0) {
						pos += word.Length;
						return word == "null" ? null : (object)(word == "true");
					}
				}
				int start = pos;
				while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0) {
					pos++;
				}
				string num = s.Substring(start, pos - start);
				long l;
				double d;
				if (num.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && long.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) {
					return l;
				}
				if (num.Length > 0 && double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) {
					return d;
				}
				throw new FormatException();
			}

			// 区切りの','と閉じ括弧までの要素を読む
			void ReadItems(char close, Action readItem)
			{
				pos++;
				if (Peek() == close) {
					pos++;
					return;
				}
				while (true) {
					readItem();
					char c = Peek();
					pos++;
					if (c == close) {
						return;
					}
					if (c != ',') {
						throw new FormatException();
					}
				}
			}

			string ReadString()
			{
				StringBuilder sb = new StringBuilder();
				pos++;
				while (pos < s.Length) {
					char c = s[pos++];
					if (c == '"') {
						return sb.ToString();
					}
					if (c != '\\') {
						sb.Append(c);
						continue;
					}
					if (pos >= s.Length) {
						break;
					}
					c = s[pos++];
					int k = Escapes.IndexOf(c);
					if (k >= 0) {
						sb.Append(Escaped[k]);
					} else if (c == 'u') {
						int code;
						if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) {
							throw new FormatException();
						}
						sb.Append((char)code);
						pos += 4;
					} else {
						sb.Append(c);
					}
				}
				throw new FormatException();
			}
		}

		static void Write(StringBuilder sb, object obj)
		{
			if (obj == null) {
				sb.Append("null");
			} else if (obj is string || obj is char) {
				WriteString(sb, obj.ToString());
			} else if (obj is bool) {
				sb.Append((bool)obj ? "true" : "false");
			} else if (obj is IDictionary || obj is IList) {
				IDictionary dic = obj as IDictionary;
				string sep = "";
				sb.Append(dic != null ? '{' : '[');
				foreach (object o in dic != null ? dic.Keys : (IEnumerable)obj) {
					sb.Append(sep);
					sep = ",";
					if (dic != null) {
						WriteString(sb, o.ToString());
						sb.Append(':');
					}
					Write(sb, dic != null ? dic[o] : o);
				}
				sb.Append(dic != null ? '}' : ']');
			} else if (obj is IConvertible) {
				sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
			} else {
				WriteString(sb, obj.ToString());
			}
		}

		static void WriteString(StringBuilder sb, string str)
		{
			sb.Append('"');
			foreach (char c in str) {
				int k = Escaped.IndexOf(c);
				if (k >= 0) {
					sb.Append('\\').Append(Escapes[k]);
				} else if (c < ' ') {
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				} else {
					sb.Append(c);
				}
			}
			sb.Append('"');
		}
	}
}
