// Stand-in for ExcelMapper (Ganss.Excel): small working replacement written from this project's callers, handing on to MiniExcel.
using System.ComponentModel;
using System.Reflection;
using MiniExcelLibs;

namespace Ganss.Excel
{
    /// <summary>Writes objects as sheet rows (one column per public property, header row first) and reads them back.</summary>
    public class ExcelMapper
    {
        public Task SaveAsync<T>(string file, IEnumerable<T> objects, string sheetName) =>
            MiniExcel.SaveAsAsync(file, Rows(objects), sheetName: sheetName, overwriteFile: true);

        // Reads the first sheet.
        public async Task<IEnumerable<T>> FetchAsync<T>(string file)
        {
            var rows = await MiniExcel.QueryAsync(file, useHeaderRow: true);
            var properties = Properties<T>().Where(p => p.CanWrite).ToList();
            var result = new List<T>();
            foreach (IDictionary<string, object?> row in rows)
            {
                // Built by reflection, which does not enforce required members; they are filled from the row below.
                var item = (T)Activator.CreateInstance(typeof(T), nonPublic: true)!;
                foreach (var property in properties)
                    if (row.TryGetValue(property.Name, out var value) && value is not null)
                        property.SetValue(item, Convert(value, property.PropertyType));
                result.Add(item);
            }
            return result;
        }

        private static IEnumerable<PropertyInfo> Properties<T>() =>
            typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0);

        private static IEnumerable<Dictionary<string, object?>> Rows<T>(IEnumerable<T> objects)
        {
            var properties = Properties<T>().Where(p => p.CanRead).ToList();
            return objects.Select(o => properties.ToDictionary(p => p.Name, p => p.GetValue(o)));
        }

        private static object? Convert(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value)) return value;
            if (value is string text)
            {
                if (text.Length == 0) return target == typeof(string) ? text : null;
                return TypeDescriptor.GetConverter(target).ConvertFromInvariantString(text);
            }
            return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
