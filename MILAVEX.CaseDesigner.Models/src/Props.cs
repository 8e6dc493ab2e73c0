/*
 * Keeps an ordered, list-backed collection of Prop entries with name lookup, cloning and value
 * equality. Lookups by name through Find and GetValue ignore letter case and return the first
 * match or null. Equality and hashing compare entries in list order, so two Props holding the same
 * entries in a different order are unequal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MILAVEX.CaseDesigner.Models
{
	public class Props : ICollection<Prop>, IEquatable<Props>, ICloneable
	{
		private readonly List<Prop> _props = new List<Prop>();

		public Prop this[int index] { get => _props[index]; set { _props[index] = value; } }

		public int Count => _props.Count;

		public bool IsReadOnly { get; }

		public static Props Empty { get; }= new Props();

    void ICollection<Prop>.Add(Prop item) => _props.Add(item);

    public void Add(string name, object value) => _props.Add(new Prop(name, value));

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		void ICollection<Prop>.Clear() => _props.Clear();

		public bool Contains(Prop item) => _props.Contains(item);

		public void CopyTo(Prop[] array, int arrayIndex) => _props.CopyTo(array, arrayIndex);

    public Prop? Find(string name) => _props.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

    public IEnumerator<Prop> GetEnumerator() => _props.GetEnumerator();

		public object? GetValue(string name) => _props.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value;

    public int IndexOf(Prop item) => _props.IndexOf(item);

    public void Insert(int index, Prop item) => _props.Insert(index, item);

    public bool Remove(Prop filter) => _props.Remove(filter);

    /// <summary>
    /// Unlike Find and GetValue, this matches names case-sensitively and removes every entry with
    /// that name, returning true if at least one was removed.
    /// </summary>
    public bool Remove(string name) => _props.RemoveAll(x => x.Name == name) > 0;

		public void RemoveAt(int index) => _props.RemoveAt(index);

		/// <summary>
		/// Copies the entries into a new Props in the same order; the entries themselves are not
		/// cloned individually.
		/// </summary>
		public Props Clone()
		{
			var cloned = new Props();
			for (var i = 0; i < _props.Count; i++)
			{
				cloned.Insert(i, _props[i]);
			}

			return cloned;
		}

		object ICloneable.Clone() => Clone();

    public bool Equals(Props? other) => other is not null && (ReferenceEquals(this, other) || _props.SequenceEqual(other._props));

    public override bool Equals(object? obj) => ReferenceEquals(this, obj) || obj is Props props && Equals(props);

    /// <summary>
    /// Combines each entry's hash in list order, in line with the order-sensitive Equals.
    /// </summary>
    public override int GetHashCode()
    {
      var hashCode = new HashCode();
      foreach (var prop in _props)
      {
        hashCode.Add(prop);
      }

      return hashCode.ToHashCode();
    }

    /// <summary>
    /// Goes through the static object.Equals, so two nulls are equal and a single null is unequal
    /// before the instance Equals runs.
    /// </summary>
    public static bool operator ==(Props? left, Props? right) => Equals(left, right);


    public static bool operator !=(Props? left, Props? right) => !Equals(left, right);
  }
}
