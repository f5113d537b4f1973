/*
 * Names the stages of a CSV export and the modes an export can run in.
 */
namespace DataExchange
{
    public enum CsvExportState { Begin = 0, Group, RecordCard, End }

    public enum ExportMode { Copy = 0, Update, Add, Merge }
}
