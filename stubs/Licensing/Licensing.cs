// Stand-in for the maker's licence library (namespaces Welbelix and Paravit), which cannot be had
// here. It holds only what the program calls: the product description that Form1 fills, the
// licence object it hands to AboutBox1, and the registration check. It stands in for a licence
// server, so the check always refuses: whatever key it is given, the answer is no.
using System;

namespace Welbelix
{
    public class Product
    {
        public string pd_title { get; set; }
        public string pd_sales { get; set; }
        public string pd_support { get; set; }
        public string pd_version { get; set; }
        public string pd_helpurl { get; set; }
        public string pd_buyurl { get; set; }
        public string pd_about_url { get; set; }
        public string pd_support_url { get; set; }
        public string productCode { get; set; }
        public string RegLocation { get; set; }
    }

    public class Lisense
    {
    }
}

namespace Paravit
{
    public static class Registration
    {
        // No licence server can be reached from here: every key is refused.
        public static bool IsRegistered(string registrationKey, string productCode)
        {
            return false;
        }
    }
}
