/*
 * Contract for a named, cloneable template parameter with a settable value.
 */
namespace MILAVEX.CaseDesigner.Models;

public interface ITemplateParameter : ICloneable
{
    string Name { get; init; }

    object Value { get; set;  }

    bool RefreshModelOnChange { get; init;  }

    bool AssembleModelOnChange { get; init; }

    bool IsComponentReference { get; init; }

    string CoercienExpression { get; init; }

    /// <summary>
    /// Typed Clone alongside ICloneable's object-returning one; implementers must supply both.
    /// </summary>
    ITemplateParameter Clone();

    ITemplateParameter CloneWithExplicitValue(object newValue);
}
