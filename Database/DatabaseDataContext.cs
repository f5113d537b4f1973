/*
 * Gives typed access to the learn package's tables and runs the operations on them: schema
 * upgrade, emptying, seeding cardboxes and storing media. MigrateDb compares each mapped column
 * with the database, adds the missing ones and widens text columns that are too short, then makes
 * sure a root group exists. InsertBlob keeps one row per distinct content and extension, and
 * InsertBlobLink ties a blob to a card. Methods that change data call SubmitChanges themselves.
 * Reset is the exception: it deletes through SQL statements.
 */
namespace Database
{
    using System;
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.IO;
    using System.Linq;
    using Common;

    /// <summary>
    /// LINQ to SQL context on a learn package file, opened through a connection string of the
    /// settings' ConnectionStringTemplate.
    /// </summary>
    public class DatabaseDataContext : DataContext, IDatabaseDataContext
    {
        /// <summary>
        /// FillCardboxes builds CardboxCount boxes of CompartmentCount compartments each, 15
        /// compartments in all.
        /// </summary>
        public const int CardboxCount = 3;
        public const int CompartmentCount = 5;

        public DatabaseDataContext(string connectionString)
            : base(connectionString)
        {
        }

        public Table<Group> Groups => GetTable<Group>();
        public Table<RecordCard> RecordCards => GetTable<RecordCard>();
        public Table<Cardbox> Cardboxes => GetTable<Cardbox>();
        public Table<Compartment> Compartments => GetTable<Compartment>();
        public Table<CardboxRecordCard> CardboxRecordCards => GetTable<CardboxRecordCard>();
        public Table<Blob> Blob => GetTable<Blob>();
        public Table<RecordCardBlobLink> RecordCardBlobLink => GetTable<RecordCardBlobLink>();

        /// <summary>
        /// The cast to int? makes an empty Groups table give null, and so 0, instead of failing on
        /// a null maximum.
        /// </summary>
        public int GroupingDepth => Groups.Max(g => (int?)g.Level) ?? 0;

        public void AddRootGroup()
        {
            // An existing level-0 group is reused as the root, so a second call adds no duplicate
            // root.
            var root = Groups.FirstOrDefault(g => g.Level == 0);
            if (root == null)
            {
                root = new Group { Name = "Root", Level = 0, Order = 0 };
                Groups.InsertOnSubmit(root);
            }
            // Hangs every parentless group other than the root under the root. ToList reads them
            // all before any Parent changes.
            foreach (var group in Groups.Where(g => g.ParentId == null && g.Level != 0).ToList())
            {
                group.Parent = root;
            }
            // One SubmitChanges writes the new root, if there is one, together with the reparented
            // groups.
            SubmitChanges();
        }

        public IEnumerable<string> GetLearnPackages(string folder)
        {
            // A missing folder gives an empty sequence instead of an exception. Only .mdf files
            // directly in the folder are listed, not those in subfolders.
            return Directory.Exists(folder) ? Directory.EnumerateFiles(folder, "*.mdf") : Enumerable.Empty<string>();
        }

        public void MigrateDb()
        {
            foreach (var table in Mapping.GetTables())
            {
                var name = table.TableName;
                foreach (var member in table.RowType.DataMembers.Where(m => m.IsPersistent && !m.IsAssociation))
                {
                    // The mapped name "[Order]" becomes Order here, and the SQL below brackets it
                    // again.
                    var column = member.MappedName.Trim('[', ']');
                    var dbType = member.DbType;
                    if (!this.GetSqlColumnPresent(name, column))
                    {
                        var type = dbType.Replace(" NOT NULL", "");
                        // Example: LowerLimit (Int NOT NULL) gives "ALTER TABLE [Compartments] ADD
                        // [LowerLimit] Int NOT NULL DEFAULT 0". The default gives existing rows a
                        // value, which SQL Server needs in order to add a NOT NULL column to a
                        // table with rows. A nullable member such as Hash is added as "Int NULL".
                        var constraint = member.CanBeNull ? " NULL" : " NOT NULL DEFAULT " + (member.Type == typeof(string) ? "''" : "0");
                        this.ExecuteSql(string.Format("ALTER TABLE [{0}] ADD [{1}] {2}{3}", name, column, type, constraint));
                        // A column just added already has its mapped type, so the width check is
                        // skipped.
                        continue;
                    }
                    // Only bounded NVarChar columns are checked for width. Other types and
                    // NVarChar(MAX) are never altered here.
                    if (!dbType.StartsWith("NVarChar(", StringComparison.OrdinalIgnoreCase) || dbType.IndexOf("MAX", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        continue;
                    }
                    // sp_columns gives the length of an nvarchar column in bytes.
                    var length = member.DeclaringType.Type.GetLinqColumnLength(member.Name) * 2;
                    // Only widens. With a mapped length of 1000, as for Question, length is 2000;
                    // a stored column reporting 1000 is altered to the mapped type, while a wider
                    // one is left as it is.
                    if (this.GetSqlColumnLength(name, column) < length)
                    {
                        this.ExecuteSql(string.Format("ALTER TABLE [{0}] ALTER COLUMN [{1}] {2}", name, column, dbType));
                    }
                }
            }
            // Runs last so that the Level and ParentId columns exist before groups are queried and
            // reparented.
            AddRootGroup();
        }

        public void Reset()
        {
            // Deletes each table before the ones it references in these mappings, so foreign keys
            // do not block a delete. For example, links go before Blobs and RecordCards, and
            // compartments go before Cardboxes.
            foreach (var table in new[] { "RecordCardBlobLinks", "Blobs", "CardboxRecordCards", "Compartments", "Cardboxes", "RecordCards", "Groups" })
            {
                this.ExecuteSql(string.Format("DELETE FROM [{0}]", table));
            }
        }

        public void FillCardboxes()
        {
            // Seeds only a package with no cardboxes. Any existing cardbox leaves everything as it
            // is.
            if (Cardboxes.Any())
            {
                return;
            }
            for (int box = 1; box <= CardboxCount; box++)
            {
                var cardbox = new Cardbox { Name = "Cardbox " + box, ActiveNumber = 1 };
                for (int number = 1; number <= CompartmentCount; number++)
                {
                    // The limits grow with Number: compartment 1 gets 0 and 20, compartment 3 gets
                    // 20 and 60, and compartment 5 gets 40 and 100.
                    cardbox.Compartments.Add(new Compartment
                    {
                        Number = number,
                        LowerLimit = (number - 1) * 10,
                        UpperLimit = number * 20
                    });
                }
                Cardboxes.InsertOnSubmit(cardbox);
            }
            SubmitChanges();
        }

        public Blob InsertBlob(Stream content, string extension, string type)
        {
            int hash = content.GetStreamHashCode();
            // An equal hash and extension only make a blob a candidate. Each candidate is compared
            // with the new content through BinaryEquals, and the first equal one is returned
            // instead of adding a row. The same content under another extension is stored again.
            foreach (var stored in Blob.Where(b => b.Hash == hash && b.Extension == extension).ToList())
            {
                // Result blocks until the read finishes. A null stream counts as no match.
                using (var storedContent = this.GetStream("Blobs", "Content", stored.Id).Result)
                {
                    if (storedContent != null && storedContent.BinaryEquals(content))
                    {
                        return stored;
                    }
                }
            }
            // Content is left unset. The row is inserted without it, and SubmitChanges fills Id
            // through AutoSync.OnInsert, which WriteStream needs to address the row.
            var blob = new Blob { Extension = extension, Type = type, Hash = hash };
            Blob.InsertOnSubmit(blob);
            SubmitChanges();
            // Wait blocks, so the content is written before the blob is returned.
            this.WriteStream("Blobs", "Content", blob.Id, content).Wait();
            return blob;
        }

        public Blob InsertBlob(string file, string type)
        {
            using (var content = File.OpenRead(file))
            {
                // The extension includes the dot, as in ".png", or is empty for a file without
                // one. The file is closed when InsertBlob returns.
                return InsertBlob(content, Path.GetExtension(file), type);
            }
        }

        public void InsertBlobLink(RecordCard recordCard, Blob blob, string reference)
        {
            // Each call adds a new link and submits it at once. Linking the same blob twice under
            // one reference makes two rows.
            RecordCardBlobLink.InsertOnSubmit(new RecordCardBlobLink { RecordCard = recordCard, Blob = blob, Reference = reference });
            SubmitChanges();
        }
    }
}
