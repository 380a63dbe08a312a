/*
 * Parse reads the text in one pass, keeping a stack of open objects and arrays with ctx as the
 * innermost. Characters outside quotes build token, a colon turns token into the key in tokenName,
 * and a comma or closing bracket hands the pending value to addToken, which stores it as JSONData.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TalmeDor.SimpleJSON
{
	/// <summary>
	/// Reads JSON text into nodes. Text with no object or array gives null. A key with no value, as
	/// in {"sessiondata"}, is dropped, so that text gives an empty object.
	/// </summary>
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			Stack<JSONNode> stack = new Stack<JSONNode>();
			JSONNode ctx = null;
			StringBuilder token = new StringBuilder();
			string tokenName = "";
			bool quoteMode = false;
			bool tokenIsString = false;

			for (int i = 0; i < aJSON.Length; i++)
			{
				char c = aJSON[i];
				if (quoteMode)
				{
					if (c == '"')
					{
						quoteMode = false;
					}
					else if (c == '\\' && i + 1 < aJSON.Length)
					{
						char e = aJSON[++i];
						switch (e)
						{
							case 't': token.Append('\t'); break;
							case 'r': token.Append('\r'); break;
							case 'n': token.Append('\n'); break;
							case 'b': token.Append('\b'); break;
							case 'f': token.Append('\f'); break;
							// Reads the next four characters as a hex code; if fewer than four
							// remain, Substring throws, and a non-hex digit makes Convert throw.
							case 'u':
								token.Append((char)Convert.ToInt32(aJSON.Substring(i + 1, 4), 16));
								i += 4;
								break;
							default: token.Append(e); break;
						}
					}
					else
					{
						token.Append(c);
					}
					continue;
				}

				switch (c)
				{
					case '{':
					case '[':
						JSONNode node = (c == '{') ? (JSONNode)new JSONClass() : new JSONArray();
						// A nested container is attached only inside an array or after a key; the
						// outermost one is only pushed.
						if (ctx != null && (ctx is JSONArray || tokenName != ""))
						{
							ctx.Add(tokenName, node);
						}
						stack.Push(node);
						ctx = node;
						tokenName = "";
						token.Length = 0;
						tokenIsString = false;
						break;
					case '}':
					case ']':
						if (stack.Count == 0)
						{
							throw new Exception("JSON Parse: Too many closing brackets");
						}
						// The last value before a bracket has no comma after it, so it is stored
						// here.
						addToken(ctx, tokenName, token, tokenIsString);
						stack.Pop();
						// After the outermost bracket closes, ctx stays on it, and Parse returns
						// it.
						if (stack.Count > 0)
						{
							ctx = stack.Peek();
						}
						tokenName = "";
						token.Length = 0;
						tokenIsString = false;
						break;
					case ':':
						tokenName = token.ToString();
						token.Length = 0;
						tokenIsString = false;
						break;
					case '"':
						quoteMode = true;
						tokenIsString = true;
						break;
					case ',':
						addToken(ctx, tokenName, token, tokenIsString);
						tokenName = "";
						token.Length = 0;
						tokenIsString = false;
						break;
					// Whitespace outside quotes is dropped, so a value like true or 12 keeps only
					// its characters and is stored as text.
					case ' ':
					case '\t':
					case '\r':
					case '\n':
						break;
					default:
						token.Append(c);
						break;
				}
			}

			if (quoteMode)
			{
				throw new Exception("JSON Parse: Quotation marks seems to be messed up.");
			}
			return ctx;
		}

		private static void addToken(JSONNode ctx, string tokenName, StringBuilder token, bool tokenIsString)
		{
			// Skips an empty token that did not come from quotes: in [{"a":1},2] the comma after }
			// finds nothing, while "" still counts through tokenIsString.
			if (ctx != null && (token.Length > 0 || tokenIsString) && (ctx is JSONArray || tokenName != ""))
			{
				ctx.Add(tokenName, new JSONData(token.ToString()));
			}
		}
	}
}
