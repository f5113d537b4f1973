/*
 * Reflection helpers that read LINQ to SQL ColumnAttribute metadata from entity properties, plus
 * Max and OrderBy extensions that cope with nullable selector results.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace Common
{
    public static class LinqExtension
    {
        public static ColumnAttribute GetColumnAttribute(this Type type, string prop)
        {
            // The named property must exist on the type, because GetProperty then returns null and
            // the chained call throws.
            return type.GetProperty(prop).GetCustomAttributes(typeof(ColumnAttribute), true).FirstOrDefault() as ColumnAttribute;
        }
        public static string GetLinqDbType(this Type type, string prop)
        {
            var att = (type.GetColumnAttribute(prop))??null;
            return att == null ? null : att.DbType;                            
        }
        public static int GetLinqColumnLength(this Type type, string prop)
        {
            string dbType = type.GetLinqDbType(prop);
            if(string.IsNullOrEmpty(dbType)) return 0;
            // Returns the number between the first pair of parentheses, so "NVarChar(50) NOT NULL"
            // gives 50. No DbType or no parentheses gives 0, while non-numeric content such as
            // "MAX" makes int.Parse throw.
            int start = dbType.IndexOf('(');
            int end = dbType.IndexOf(')');
            if (start < 0 || end < 0) return 0;
            return int.Parse(dbType.Substring(start + 1, end - start - 1));
        }
        
        // This extension enables handling queries returning null without having to specify a default value.
        public static TResult MaxNullable<T, TResult>(this IEnumerable<T> collection, Func<T, TResult?> selector) where TResult : struct
        {
            // A null collection, or one whose selector yields only nulls, returns
            // default(TResult), such as 0 for int, instead of throwing. The selector runs twice
            // for each kept item.
            if (collection == null) return default(TResult);            
            var notNull = collection.Where(i => selector(i).HasValue);            
            if (!notNull.Any()) return default(TResult);            
            return notNull.Max(i => selector(i).Value);
        }
        public static IEnumerable<T> OrderByNullable<T, TSel>(this IEnumerable<T> collection, Func<T,TSel?> selector) where TSel : struct
        {
            if (collection == null) return null;            
            // Null keys sort as default(TSel), so for ints they interleave with zeros.
            return collection.OrderBy(i => selector(i)==null?default(TSel):selector(i).Value);
        }
    }
}
