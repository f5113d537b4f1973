namespace Database
{
    using System.Data.Linq;

    /// <summary>
    /// Keeps both sides of a one-to-many association in step when the many side's reference is set.
    /// </summary>
    internal static class Association
    {
        /// <summary>
        /// Returns false when the reference already holds the value.
        /// </summary>
        public static bool Assign<TChild, TParent>(TChild child, ref EntityRef<TParent> reference, TParent value, System.Func<TParent, EntitySet<TChild>> children)
            where TChild : class
            where TParent : class
        {
            var previous = reference.Entity;
            if (previous == value && reference.HasLoadedOrAssignedValue)
            {
                return false;
            }
            if (previous != null)
            {
                reference.Entity = null;
                children(previous).Remove(child);
            }
            reference.Entity = value;
            if (value != null)
            {
                children(value).Add(child);
            }
            return true;
        }
    }
}
