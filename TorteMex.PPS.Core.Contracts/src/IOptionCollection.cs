/*
 * Enumerable list of string options tied to a parent IStringEnum, with list-style edits, lookups,
 * an indexer and a separate list of display values.
 */
using System.Collections.Generic;


namespace TorteMex.PPS.Core.Contracts
{
    public interface IOptionCollection:IEnumerable<string>
    {
        IStringEnum Parent {get;set;}
        void Add(string item);
        bool Remove(string item);
        void Clear();
        int Count { get;}

        /// <summary>
        /// The params array lets many options be added in one call.
        /// </summary>
        void AddOptions(params string[] options);

        void RefreshDisplayValues();

        List<string> DisplayValues { get;set;}

        string[] ToArray();

        bool Contains(string item);

        int IndexOf(string item);

        string this[int index] { get; set; }

    }
}
