/*
 * Ordered parameter list that can also be searched, read and written by name.
 */
using System.Collections;

namespace MILAVEX.CaseDesigner.Models;

public interface ITemplateParameters : IList<ITemplateParameter>, ICloneable
{
    ITemplateParameter Find(string name);

    bool Contains(string name);

    object GetValue(string name);

    T GetValueOrDefault<T>(string name);

    bool SetValue(string name, object value);

    bool IsAnyValueDifferentFrom(ITemplateParameters compareTo);

    void AddOrUpdate(params ITemplateParameter[] parametersToAdd);

    /// <summary>
    /// Typed Clone alongside ICloneable's one; implementers supply both.
    /// </summary>
    ITemplateParameters Clone();
}
