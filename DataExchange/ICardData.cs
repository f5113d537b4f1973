/*
 * Holds the descriptive members that every card source and sink exposes, so a format, its options
 * and the package files it can see can be shown alike.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DataExchange
{
    public interface ICardData
    {
        String Name { get; }

        Boolean IsFileNameRequired { get; }

        String FileType { get; }

        String FileExtension { get; }

        IList<ICardDataOption> Options { get; }

        ICardDataOption this[Type type] { get; }

        IEnumerable<FileInfo> PresentFiles { get;}
    }
 }
