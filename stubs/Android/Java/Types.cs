// Stand-in for Mono.Android: Java.IO.File and Java.Math.BigDecimal.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        internal string Path;

        public File(string path)
        {
            Path = path;
        }

        public override string ToString()
        {
            return Path;
        }
    }
}

namespace Java.Math
{
    public class BigDecimal : Java.Lang.Object
    {
        internal readonly decimal Amount;

        public BigDecimal(string value)
        {
            // Unlike Java's BigDecimal, strings with an exponent such as "1E3" throw here.
            Amount = decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return Amount.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
