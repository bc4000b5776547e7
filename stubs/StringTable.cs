// Stand-in for the product's encoded string table, which is not in this source: every entry reads
// as "#" followed by its number, and nothing here knows or decodes what an entry says.
namespace StringTable
{
    public static class Strings
    {
        public static string Get(int id)
        {
            return "#" + id;
        }
    }
}
