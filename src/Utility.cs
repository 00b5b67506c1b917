namespace RalleLor
{
    public static class Utility
    {
        /// <summary>
        /// Returns Str with every one of Chars taken out.
        /// </summary>
        public static string RemoveChar(string Str, char[] Chars)
        {
            foreach (char c in Chars)
            {
                Str = Str.Replace(c.ToString(), "");
            }

            return Str;
        }
    }
}
