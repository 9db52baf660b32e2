/*
 * Pairs a language's display name with its short name, both plain text.
 */
namespace calvitix.Model
{
    public class Language
    {
        public Language() { }
        public string DisplayName { get; set; }
        public string ShortName { get; set; }
    }
}
