/*
 * Ordered collection of tag strings, enumerable and indexable by position; reading an index
 * outside the list throws ArgumentOutOfRangeException.
 */
using System.Collections;
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Core.Menu;

public sealed class Tags : IEnumerable<string>
{
    private readonly List<string> _tags = [];

    public string this[int index]
    {
        get => _tags[index];
        set => _tags.Insert(index, value);
    }

    public IEnumerator<string> GetEnumerator()
    {
        return _tags.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
