namespace Database
{
    /// <summary>
    /// An entry of the group tree: a group or a record card, hung under its parent group.
    /// </summary>
    public interface IContentItem
    {
        /// <summary>
        /// The group the item hangs under; null detaches it.
        /// </summary>
        Group GeneralParent { get; set; }
    }

    /// <summary>
    /// A tree entry that can show or hide its children.
    /// </summary>
    public interface IExpandable
    {
        bool IsExpanded { get; set; }
    }
}
