/*
 * A mutable pair of strings. DocumentationCube puts a measure or calculation Name in String1 and
 * its TranslatedName in String2, so one list can be sorted and labelled by either.
 */
using System;

//warning CS1591: Missing XML comment for publicly visible type or member
#pragma warning disable 1591

namespace MELMETIX.CubeDocumentation
{
    public class DoubleStringObject
    {
        String string1;
        String string2;

        public DoubleStringObject(String string1, String string2)
        {
            this.string1 = string1;
            this.string2 = string2;
        }

        public String String1
        {
            get { return string1; }
            set { string1 = value; }
        }

        public String String2
        {
            get { return string2; }
            set { string2 = value; }
        }
    }
}
