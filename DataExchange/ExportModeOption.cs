/*
 * Option whose choices are the ExportMode members. The private Option property converts between
 * the stored int Value and the enum.
 */
namespace DataExchange
{
    using Common;

    public class ExportModeOption : CardDataOption
    {
        public ExportModeOption(IApplication application)
            : base(application, typeof(ExportMode))
        {
        }
        private ExportMode Option
        {
            get
            {
                return (ExportMode)Value;
            }
            set
            {
                Value = (int)value;
            }
        }
    }
}
