// Does the host's part and no more: loads OrgProvider, hands it to OrgSvr, calls one provider method and prints the result.
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;
using BPM.Server.OAL;

namespace OUProviders.DemoProvider.Example
{
    class Program
    {
        /// 方法名 参数…，例如：GetChildOUs "ObtelixOU://110-East Branch"
        static int Main(string[] args)
        {
            try
            {
                OrgProvider provider = new OrgProvider();
                provider.Load();
                OrgSvr.AddProvider(provider);

                // The search has to cover IProcessAssistOrgProvider and every interface it
                // inherits, because GetMethods on an interface type leaves out the methods of its
                // base interfaces. The first method named args[0] is used. With no arguments, the
                // name is null and nothing matches.
                MethodInfo method = typeof(IProcessAssistOrgProvider).GetInterfaces().Append(typeof(IProcessAssistOrgProvider))
                    .SelectMany(t => t.GetMethods()).FirstOrDefault(m => m.Name == args.FirstOrDefault());
                if (method == null)
                    throw new Exception("用法：Example 方法名 参数…");

                ParameterInfo[] parameters = method.GetParameters();
                object[] values = new object[parameters.Length];
                // Each parameter gets an argument of its own kind. Collection parameters get a
                // fresh empty object for the provider to fill, out parameters stay null, and every
                // other parameter takes the next command-line string. For example, GetParentOU
                // ".../carol" "上级分公司" gives values = {args[1], args[2]}. Too few arguments makes
                // args[i + 1] throw, and the catch below reports it.
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].ParameterType == typeof(BPMObjectNameCollection))
                        values[i] = new BPMObjectNameCollection();
                    else if (parameters[i].ParameterType == typeof(DataColumnCollection))
                        values[i] = new DataTable().Columns;
                    else if (!parameters[i].IsOut)
                        values[i] = args[i + 1];
                }

                // Invoke wraps anything the provider throws in a TargetInvocationException, which
                // is why the catch reports InnerException when there is one.
                object result = method.Invoke(provider, values);
                if (method.ReturnType != typeof(void))
                    Print(result);
                for (int i = 0; i < parameters.Length; i++)
                {
                    // Invoke writes out values back into values[i], and the filled name and column
                    // collections are ICollection, so both print after the return value.
                    if (parameters[i].IsOut || values[i] is ICollection)
                        Print(values[i]);
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine((e.InnerException ?? e).Message);
                return 1;
            }
        }

        static void Print(object o)
        {
            // A string is excluded here because it is also IEnumerable and would otherwise print
            // one character per line.
            if (o is IEnumerable items && !(o is string))
            {
                foreach (object item in items)
                    Console.WriteLine(Text(item));
            }
            else
                Console.WriteLine(Text(o));
        }

        /// 值原样；对象为其公共属性与扩展属性
        static string Text(object o)
        {
            if (o == null)
                return "(null)";
            if (o is IConvertible)
                return Convert.ToString(o);
            if (o is DataColumn column)
                return column.ColumnName;
            // ExtAttributes arrives here as a dictionary and prints as {key=value, ...}, with each
            // value formatted recursively.
            if (o is IDictionary attributes)
                return "{" + string.Join(", ", attributes.Keys.Cast<object>().Select(k => k + "=" + Text(attributes[k]))) + "}";
            // Any other object prints as Name=value for each public property. Indexed properties
            // are skipped because GetValue without index arguments would throw on them.
            return string.Join(", ", o.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name + "=" + Text(p.GetValue(o))));
        }
    }
}
