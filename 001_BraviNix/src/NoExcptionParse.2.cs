namespace BraviNix
{
    public struct NoExcptionParse
    {
        /// <summary>
        /// An empty string or an unparsable value returns def instead of throwing; parsing follows
        /// the current culture.
        /// </summary>
        public float Parse(string input, float def)
        {
            if (input.Length == 0)
            {
                return def;
            }

            try
            {
                return float.Parse(input);
            }
            catch
            {
                return def;
            }
        }

        public int Parse(string input, int def)
        {
            if (input.Length == 0)
            {
                return def;
            }

            try
            {
                return int.Parse(input);
            }
            catch
            {
                return def;
            }
        }

        /// <summary>
        /// Only "true" or "false", ignoring case and surrounding spaces, parse; anything else
        /// returns def.
        /// </summary>
        public bool Parse(string input, bool def)
        {
            if (input.Length == 0)
            {
                return def;
            }

            try
            {
                return bool.Parse(input);
            }
            catch
            {
                return def;
            }
        }
    }
}
