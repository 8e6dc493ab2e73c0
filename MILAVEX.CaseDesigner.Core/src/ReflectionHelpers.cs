using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Core;

public static class ReflectionHelpers
{
    /// <summary>
    /// Returns the first generic argument of the type, of a generic array element type, or of the
    /// first generic interface found.
    /// </summary>
    public static Type? GetFirstGenericType(this Type type)
    {
        if (type.IsGenericType)
        {
            return type.GetGenericArguments()[0];
        }

        if (type.IsArray && type.GetElementType()?.IsGenericType == true)
        {
            return type.GetElementType()?.GetGenericArguments()[0];
        }

        // The interface order is not defined, so for types with several generic interfaces the
        // result may not be the one wanted.
        if (type.GetInterfaces().Any(i => i.IsGenericType))
        {
            return type.GetInterfaces().First(i => i.IsGenericType).GetGenericArguments()[0];
        }

        return null;
    }

    public static void AddItemToGenericCollection<T>(this IEnumerable<T> collection)
    {

    }

    public static bool IsNullableType(this Type t)
    {
        ArgumentNullException.ThrowIfNull(t);
        return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
    }

    /// <summary>
    /// Finds the <see cref="MemberInfo"/> in a <see cref="LambdaExpression"/>
    /// </summary>
    /// <param name="lambdaExpression">The lambda expression to get the <see cref="MemberInfo"/> from</param>
    /// <returns>This will return the first <see cref="MemberInfo">MemberInfo</see> of <see cref="MemberTypes.Property"> type </see> from the <paramref name="lambdaExpression"/></returns>
    private static MemberInfo FindProperty(this LambdaExpression lambdaExpression)
    {
        var expression = lambdaExpression.Body;


        while (true)
        {
            switch (expression)
            {
                case MemberExpression memberExpression:
                    {
                        var memberInfo = memberExpression.Member;
                        // A field or other member ends the search with the ArgumentException
                        // below.
                        if (memberInfo is null || memberInfo.MemberType != MemberTypes.Property)
                        {
                            break;
                        }

                        var subExpression = memberExpression.Expression;
                        switch (subExpression?.NodeType)
                        {
                            case ExpressionType.Parameter:
                            // Convert covers a cast of the parameter, as in x =>
                            // ((Derived)x).Name.
                            case ExpressionType.Convert:
                                // Only a direct member of the parameter is accepted; x => x.A.B
                                // has a member as its inner expression and fails.
                                return memberInfo;
                            default:
                                break;
                        }

                        break;
                    }
                case UnaryExpression unaryExpression:
                    // Unwraps conversions, such as the boxing in x => (object)x.Count, and checks
                    // the operand again.
                    var operand = unaryExpression.Operand;
                    expression = operand;
                    continue;
            }

            throw new ArgumentException($"Expression '{lambdaExpression}' must resolve to a top-level property", nameof(lambdaExpression));
        }
    }

    /// <summary>
    /// This will set the value of a property on an instance of an object using a property expression and the new value
    /// </summary>
    /// <typeparam name="TObject">The type of the object that contains the property.</typeparam>
    /// <typeparam name="TValue">The type of the property value</typeparam>
    /// <param name="instance">The instance of the object</param>
    /// <param name="destinationMember">The property for the value to be set</param>
    /// <param name="value">The new value of the property</param>
    public static void SetPropertyValue<TObject, TValue>(this TObject instance, Expression<Func<TObject, TValue>> destinationMember, TValue value)
        where TObject : class
    {
        MemberInfo propInfo = destinationMember.FindProperty();
        string propertyName = propInfo.Name;
        // The property is looked up by name on TObject, so it must be public and an instance
        // property; a name found only on a derived type is not found.
        PropertyInfo? instanceProperty = typeof(TObject).GetProperty(propertyName);

        // A missing or read-only property is skipped without an error.
        if (instanceProperty != null && instanceProperty.CanWrite)
        {
            instanceProperty.SetValue(instance, value);
        }
    }

    /// <summary>
    /// This will get the value of a property on an instance of an object using a property expression
    /// </summary>
    /// <typeparam name="TObject">The type of the object that contains the property.</typeparam>
    /// <typeparam name="TValue">The type of the property value</typeparam>
    /// <param name="instance">The instance of the object</param>
    /// <param name="destinationMember">The property to get the value of</param>
    /// <returns>Returns the value of the property <paramref name="destinationMember"/> from <paramref name="instance"/></returns>
    public static TValue? GetPropertyValue<TObject, TValue>(this TObject instance, Expression<Func<TObject, TValue>> destinationMember)
        where TObject : class
    {
        MemberInfo propInfo = destinationMember.FindProperty();
        string propertyName = propInfo.Name;
        PropertyInfo? instanceProperty = typeof(TObject).GetProperty(propertyName);
        // Returns default when the property is missing or has no getter.
        return instanceProperty != null && instanceProperty.CanRead ? (TValue?)instanceProperty.GetValue(instance) : default;
    }
}
