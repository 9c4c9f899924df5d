/*
 * Static helpers that pull values out of single header lines. HeaderValue reads header-style
 * values, the text after the first colon. ParameterValue reads parameters such as name= and
 * filename=. The two line-type methods sort lines inside a MIME part into MessageComponents codes,
 * and return OTHER for anything they do not recognise; each code pairs with one of the extractors
 * below.
 */
using System;
using System.Text.RegularExpressions;

namespace MailRadar.EvdaNix
{
	/// <summary>
	/// Reads the values out of RFC 822 and MIME header lines. The callers pass lines with their
	/// line breaks already removed.
	/// </summary>
	public static class Parse
	{
		// A line none of MessageComponents' cases take
		private const int OTHER = -1;

		// The text after the first colon, trimmed
		private static string HeaderValue(string line)
		{
			int colon = line.IndexOf(':');
			if(colon < 0)
			{
				return string.Empty;
			}
			// Only the first colon splits, so "Subject: Re: hi" gives "Re: hi"; a line with no
			// colon gives "".
			return line.Substring(colon + 1).Trim();
		}

		// The text after the first '=', without quotes or a closing ';'
		private static string ParameterValue(string line)
		{
			int equals = line.IndexOf('=');
			if(equals < 0)
			{
				return string.Empty;
			}
			// Example: the line   filename="a b.pdf"; becomes "a b.pdf"; after the '=', then "a
			// b.pdf" once the closing ';' is dropped, then a b.pdf once the quotes are stripped.
			return line.Substring(equals + 1).Trim().TrimEnd(';').Trim().Trim('"');
		}

		private static bool HasHeader(string line, string name)
		{
			return line.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase);
		}

		public static string From(string line)
		{
			return HeaderValue(line);
		}

		public static string FromEmail(string line)
		{
			string value = HeaderValue(line);
			// The last <...> pair wins, so Ann <a@b> gives a@b. Otherwise the first space- or
			// tab-separated word with an '@' is taken, with quotes, brackets, commas and
			// semicolons trimmed, so (a@b), gives a@b. With no '@' at all, the whole value comes
			// back.
			int open = value.LastIndexOf('<');
			int close = value.LastIndexOf('>');
			if(open > -1 && close > open)
			{
				return value.Substring(open + 1, close - open - 1).Trim();
			}
			foreach(string word in value.Split(new char[]{' ', '\t'}))
			{
				if(word.IndexOf('@') > -1)
				{
					return word.Trim('"', '(', ')', ',', ';');
				}
			}
			return value;
		}

		public static string To(string line)
		{
			return HeaderValue(line);
		}

		public static string Subject(string line)
		{
			return HeaderValue(line);
		}

		public static string Date(string line)
		{
			return HeaderValue(line);
		}

		public static string ContentType(string line)
		{
			return HeaderValue(line);
		}

		public static bool IsMultipart(string contentType)
		{
			return contentType != null && contentType.TrimStart().StartsWith("multipart/", StringComparison.OrdinalIgnoreCase);
		}

		// The boundary parameter, quoted or not; null when the text has none
		public static string MultipartBoundary(string text)
		{
			// Group 1 holds a quoted value, spaces allowed; group 2 holds a bare one that ends at
			// whitespace or ';'. The first match anywhere in text counts, so a whole Content-Type
			// line may be passed: boundary=xyz; charset=a gives xyz.
			Match match = Regex.Match(text, @"boundary\s*=\s*(?:""([^""]*)""|([^\s;]+))", RegexOptions.IgnoreCase);
			if(!match.Success)
			{
				return null;
			}
			return match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value;
		}

		public static int GetSubHeaderLineType(string line, string boundary)
		{
			if(line.Length == 0)
			{
				return MessageComponents.ENDOFHEADER;
			}
			if(boundary != null)
			{
				// Only trailing whitespace is dropped and the match is exact. For boundary b,
				// "--b--" is LASTBOUNDARY, "--b " is BOUNDARY and "--bc" falls through. A null
				// boundary makes no line a boundary.
				string trimmed = line.TrimEnd();
				if(trimmed == "--" + boundary + "--")
				{
					return MessageComponents.LASTBOUNDARY;
				}
				if(trimmed == "--" + boundary)
				{
					return MessageComponents.BOUNDARY;
				}
			}
			if(HasHeader(line, "Content-Type"))
			{
				return MessageComponents.CONTENTTYPE;
			}
			if(HasHeader(line, "Content-Transfer-Encoding"))
			{
				return MessageComponents.CONTENTTRANSFERENCODING;
			}
			if(HasHeader(line, "Content-Description"))
			{
				return MessageComponents.DESCRIPTION;
			}
			if(HasHeader(line, "Content-Disposition"))
			{
				return MessageComponents.DISPOSITION;
			}
			return OTHER;
		}

		public static int GetSubHeaderNextLineType(string line)
		{
			if(line.Length == 0)
			{
				return MessageComponents.ENDOFHEADER;
			}
			// Parameters count only at the start of a trimmed line, as in a folded continuation
			// line; "Content-Type: x; name=a" is OTHER here.
			string trimmed = line.Trim();
			if(trimmed.StartsWith("name=", StringComparison.OrdinalIgnoreCase))
			{
				return MessageComponents.NAME;
			}
			if(trimmed.StartsWith("filename=", StringComparison.OrdinalIgnoreCase))
			{
				return MessageComponents.FILENAME;
			}
			return OTHER;
		}

		public static string Name(string line)
		{
			return ParameterValue(line);
		}

		public static string Filename(string line)
		{
			return ParameterValue(line);
		}

		public static string ContentTransferEncoding(string line)
		{
			return HeaderValue(line);
		}

		public static string ContentDisposition(string line)
		{
			return HeaderValue(line);
		}

		public static string ContentDescription(string line)
		{
			return HeaderValue(line);
		}
	}
}
