/*
 * Holds a display name plus the keywords an entry can be matched by, and prints as its display
 * name.
 */
namespace OfficeConnectUI
{
    public class AutoCompleteEntry
    {
        string[] mstrArrkeywordStrings;
        string mstrdisplayString;

        public string[] KeywordStrings
        {
            get
            {
                // Only a null keyword array is replaced, by one holding just the display name, and
                // that array is kept for later calls; an empty array stays empty.
                if (mstrArrkeywordStrings == null)
                {
                    mstrArrkeywordStrings = new string[] { mstrdisplayString };
                }
                return mstrArrkeywordStrings;
            }
        }
        public string DisplayName
        {
            get { return mstrdisplayString; }
            set { mstrdisplayString = value; }
        }

        public AutoCompleteEntry(string name, params string[] keywords)
        {
            this.mstrdisplayString = name;
            this.mstrArrkeywordStrings = keywords;
        }

        public override string ToString()
        {
            return mstrdisplayString;
        }
    }
}
