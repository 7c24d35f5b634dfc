using System;


namespace BraviNix
{
    /// <summary>
    /// Attribute parsers that fall back to the given default instead of throwing.
    /// </summary>
    public struct NoExcptionParse
    {
		/// <summary>
		/// A value that passes isNumeric but is no int, such as "1.5" or a number beyond the int
		/// range, also gives the default.
		/// </summary>
		public int Parse(string str, int def)
		{
			int ret = def;
			if(isNumeric(str))
			{
				ret = int.TryParse(str, out int v) ? v : def;
			}
			return ret;
		}

		/// <summary>
		/// Matches "true"/"false" in any case, treats "0" as false and any other numeric text as
		/// true; everything else keeps the default.
		/// </summary>
		public bool Parse(string str, bool def)
		{
			bool ret = def;
            string s = str.ToLower();
			if (s=="true")
			{
				ret = true;
            }
            else if (s == "false")
            {
                ret = false;
            }
            else if (s == "0")
            {
                ret = false;
            }
            else if (isNumeric(str))
            {
                ret = true;
			}
			return ret;
		}

		public uint Parse(string str, uint def)
		{
			uint ret = def;
			if(isNumeric(str))
			{
				ret = uint.TryParse(str, out uint v) ? v : def;
			}
			return ret;
		}

		public float Parse(string str, float def)
		{
			float ret = def;
			if(isNumeric(str))
			{
				ret = float.TryParse(str, out float v) ? v : def;
			}
			return ret;
		}

		public double Parse(string str, double def)
		{
			double ret = def;
			if(isNumeric(str))
			{
				ret = double.Parse(str);
			}
			return ret;
		}

		public short Parse(string str, short def)
		{
			short ret = def;
			if(isNumeric(str))
			{
				ret = short.TryParse(str, out short v) ? v : def;
			}
			return ret;
		}

		public ushort Parse(string str, ushort def)
		{
			ushort ret = def;
			if(isNumeric(str))
			{
				ret = ushort.TryParse(str, out ushort v) ? v : def;
			}
			return ret;
		}

		public long Parse(string str, long def)
		{
			long ret = def;
			if(isNumeric(str))
			{
				ret = long.TryParse(str, out long v) ? v : def;
			}
			return ret;
		}

		/// <summary>
		/// True if any of the numeric types accepts the text; each parser still checks its own type.
		/// </summary>
		private bool isNumeric(string val)
		{
			return byte.TryParse(val, out _) ||
				   short.TryParse(val, out _) ||
				   int.TryParse(val, out _) ||
				   long.TryParse(val, out _) ||
				   float.TryParse(val, out _) ||
				   double.TryParse(val, out _);
		}
	}
}
