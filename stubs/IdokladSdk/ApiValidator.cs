// Stand-in for the iDoklad SDK (IdokladSdk): local check of the fields marked [Required] in the models. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace IdokladSdk
{
    public class ValidationMessage
    {
        public string Field { get; set; }
        public string Message { get; set; }
    }

    public static class ApiValidator
    {
        /// <summary>True when every [Required] property is set: non-empty string, non-zero number, date other than
        /// DateTime.MinValue, non-empty list; list items are checked the same way.</summary>
        public static bool ValidateObject(object model, out List<ValidationMessage> messages)
        {
            messages = new List<ValidationMessage>();
            if (model == null)
                messages.Add(new ValidationMessage { Field = "", Message = "The object is null." });
            else
                Check(model, model.GetType().Name, messages);
            return messages.Count == 0;
        }

        private static void Check(object model, string path, List<ValidationMessage> messages)
        {
            foreach (var p in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0) continue;
                object value = p.GetValue(model);
                string field = path + "." + p.Name;
                if (p.GetCustomAttribute<RequiredAttribute>() != null && IsMissing(value))
                    messages.Add(new ValidationMessage { Field = field, Message = "The " + field + " field is required." });
                if (value is IEnumerable list && !(value is string))
                {
                    int i = 0;
                    foreach (var item in list)
                    {
                        if (item != null && !item.GetType().IsPrimitive) Check(item, field + "[" + i + "]", messages);
                        i++;
                    }
                }
            }
        }

        private static bool IsMissing(object value)
        {
            switch (value)
            {
                case null: return true;
                case string s: return string.IsNullOrWhiteSpace(s);
                case DateTime d: return d == DateTime.MinValue;
                case int n: return n == 0;
                case decimal m: return m == 0;
                case IEnumerable e: return !e.GetEnumerator().MoveNext();
                default: return false;
            }
        }
    }
}
