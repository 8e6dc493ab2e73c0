/*
 * Items a UniqueCollection holds must clone, compare, and raise pre-change validation events.
 */
namespace MILAVEX.CaseDesigner.Common.Collections;

public interface IUniqueCollectionItem<T> : ICloneable, IEquatable<T> where T : IUniqueCollectionItem<T>
{
    event ValidateChangeEventHandler<T> OnValidateChanges;
}
