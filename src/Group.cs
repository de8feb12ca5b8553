/*
 * Wraps a titled list as one LongListSelector group: enumerating a Group yields its Items in
 * order, and Title names the group.
 */
using System.Collections;
using System.Collections.Generic;

namespace FenbeTec
{
    /// <summary>
    /// LongListSelector 的分組(標題與項目)
    /// </summary>
    public class Group<T> : IEnumerable<T>
    {
        public Group(string title, List<T> items)
        {
            Title = title;
            Items = items;
        }

        public string Title { get; set; }

        public IList<T> Items { get; set; }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }
}
