/*
 * Plain holder pairing a type string with a value string, both empty by default.
 */
namespace DB
{
    public class InBuildingData
    {
        public string type = string.Empty;
        public string value = string.Empty;
    }
}
