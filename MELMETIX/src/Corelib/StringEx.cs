/*
 * Wraps a string in a quote character and doubles any quote inside it: Quote("it's", '\'') gives
 * 'it''s'.
 */
namespace MELMETIX.Corelib
{
    public static class StringEx
    {
        public static string Quote(this string S, char Quote)
        {
            string QuotedS = "";
            foreach (char c in S)
            {
                if( c == Quote )
                {
                   QuotedS+=new string(Quote, 2);
                }
                else
                {
                   QuotedS+=c;
                }
            }
            return Quote+QuotedS+Quote;
        }
    }
}
