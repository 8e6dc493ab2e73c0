/*
 * Holds template parameters looked up by name, where names match without regard to letter case,
 * and Add and AddOrUpdate replace a parameter that has the same name. Building from a sequence and
 * calling Clone both clone each parameter, so the new collection does not share parameter objects
 * with its source. Values are read by name through GetValue or GetValueOrDefault and written
 * through SetValue, which reports whether it assigned anything.
 */
using System.Collections;

namespace MILAVEX.CaseDesigner.Models;

public class TemplateParameters: ITemplateParameters
{
  #region Private Members
  private readonly List<ITemplateParameter> _templateParameters = new List<ITemplateParameter>();
  #endregion

  public TemplateParameters()
  {}
  public TemplateParameters(IEnumerable<ITemplateParameter> templateParameters)
  {
    var clonedCollection = new List<ITemplateParameter>();
    clonedCollection.AddRange(templateParameters.Select(p => p.Clone()));
    this._templateParameters = clonedCollection;
  }

  /// <summary>
  /// Reading by index works; assigning by index always throws NotSupportedException.
  /// </summary>
  ITemplateParameter IList<ITemplateParameter>.this[int index]
  {
    get => _templateParameters.ElementAt(index);
    set => throw new NotSupportedException("The internal parameter collection is not meant to be modified by index directly.");
  }

  void ICollection<ITemplateParameter>.Add(ITemplateParameter item) => AddOrUpdate(item);

  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

  public void Clear() => _templateParameters.Clear();

  public bool Contains(ITemplateParameter item) => _templateParameters.Contains(item);

  public void CopyTo(ITemplateParameter[] array, int arrayIndex) => _templateParameters.CopyTo(array, arrayIndex);

  public ITemplateParameter? Find(string name) => _templateParameters.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

  public bool Contains(string name) => Find(name) != null;

  public IEnumerator<ITemplateParameter> GetEnumerator() => _templateParameters.GetEnumerator();

  public object? GetValue(string name) => _templateParameters.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value;

  /// <summary>
  /// Returns default when the name is missing or its value is null. Otherwise Convert.ChangeType
  /// does the conversion, so a stored string "12" read as int gives 12, and a value that cannot be
  /// converted throws.
  /// </summary>
  public T? GetValueOrDefault<T>(string name)
  {
    var val = GetValue(name);
    if (val == null) return default;
    return (T?)Convert.ChangeType(val, typeof(T));

  }
  public int IndexOf(ITemplateParameter item) => _templateParameters.IndexOf(item);

  /// <summary>
  /// Inserts at the given position without the name check that AddOrUpdate does; when names repeat,
  /// Find returns the earlier one.
  /// </summary>
  public void Insert(int index, ITemplateParameter item) => _templateParameters.Insert(index, item);

  public bool Remove(ITemplateParameter item)
  {
    if (item == null)
    {
      return false;
    }
    return _templateParameters.Remove(item);
  }

  public void RemoveAt(int index) => _templateParameters.RemoveAt(index);

  /// <summary>
  /// Returns false when no parameter has the name. The != compares object references, so setting a
  /// boxed 5 over a stored boxed 5 still assigns and returns true, while passing back the same
  /// instance returns false.
  /// </summary>
  public bool SetValue(string name, object? value)
  {
    if (name == null) throw new ArgumentNullException(nameof(name), "The parameter name for SetValue cannot be null");
    var param = Find(name);
    if (param!= null && param.Value != value)
    {
      param.Value = value;
      return true;
    }

    return false;
  }

  public int Count => _templateParameters.Count;

  public bool IsReadOnly => false;

  /// <summary>
  /// True when any parameter here has a name also present in compareTo and object.Equals says the
  /// two values differ; names found on only one side are ignored. For example, Width 10 here
  /// against Width 12 there gives true.
  /// </summary>
  public bool IsAnyValueDifferentFrom(ITemplateParameters compareTo)
  {
    return _templateParameters.Any(cmp =>
    {
      if (!compareTo.Contains(cmp.Name))
        return false;

      var existingValue = cmp.Value;
      var valueToCompare = compareTo.GetValue(cmp.Name);

      return !object.Equals(existingValue, valueToCompare);
    });
  }

  /// <summary>
  /// Builds a new empty instance on each access, so callers can change it without affecting one
  /// another.
  /// </summary>
  public static TemplateParameters Empty => new TemplateParameters();

  public void Add(ITemplateParameter templateParameter)
  {
    AddOrUpdate(templateParameter);
  }

  /// <summary>
  /// A parameter whose name already exists, in any letter case, replaces the old one: the old one
  /// is removed and the new one is appended at the end, so its position moves. For example, adding
  /// width when Width sits first leaves width last.
  /// </summary>
  public void AddOrUpdate(params ITemplateParameter[] parametersToAdd)
  {
    foreach (var parameter in parametersToAdd)
    {
      var existingParam = Find(parameter.Name);
      if (existingParam is not null)
      {
        Remove(existingParam);
      }
      _templateParameters.Add(parameter);
    }
  }

  object ICloneable.Clone() => Clone();

  public ITemplateParameters Clone()
  {
    return new TemplateParameters(_templateParameters);
  }
}
