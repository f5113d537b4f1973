/*
 * Free-text option: it is string-typed, so it keeps its text in String and lists no choices.
 */
namespace DataExchange
{
    using Common;

    public class CategoryOption : CardDataOption
    {
        public CategoryOption(IApplication application)
            : base(application, typeof(string))
        {
        }
    }
}
