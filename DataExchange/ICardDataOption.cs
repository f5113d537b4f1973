/*
 * Describes one setting of a card format, readable as a number or as text, with indexed choices
 * and their ids.
 */
using System;
using System.Collections.Generic;

namespace DataExchange
{
    public interface ICardDataOption
    {
        Type Type { get; }

        String Name { get; }

        Int32 Value { get; set; }

        String String { get; set; }

        String this[Int32 idx] { get; }

        IEnumerable<String> ValueIds { get; }

        Int32 Count { get; }
    }
}
