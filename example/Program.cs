using System;
using System.Linq;
using System.Reflection;
using System.Text;
using KNmMcetiBD;
using KNmMcetiBD.ServiceReference;



namespace Example
{
    /// <summary>
    /// Does the COM client's part: creates KNmMceti, as the client would through its ProgId, and
    /// calls one of its methods for each line of standard input. The first word names the method
    /// and the other words are its values, in the order of its parameters.
    /// </summary>
    class Program
    {
        static void Main()
        {
            KNmMceti server = new KNmMceti();
            string line;

            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                MethodInfo method = typeof(KNmMceti).GetMethod(words[0]);
                if (method == null)
                {
                    Console.WriteLine("Método desconocido: " + words[0]);
                    continue;
                }

                ParameterInfo[] parameters = method.GetParameters();
                object[] values = new object[parameters.Length];
                int next = 1;
                try
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        if (parameters[i].IsOut)
                            continue;
                        if (IsArray(method, i))
                        {
                            // The remaining words form the array; none at all is the COM Null.
                            values[i] = next < words.Length ? words.Skip(next).ToArray<object>() : (object)DBNull.Value;
                            next = words.Length;
                        }
                        else if (next >= words.Length)
                            continue;
                        else if (parameters[i].ParameterType == typeof(int))
                            values[i] = int.Parse(words[next++]);
                        else if (parameters[i].ParameterType == typeof(string) && parameters.Skip(i + 1).All(p => p.IsOut))
                        {
                            values[i] = string.Join(" ", words.Skip(next));
                            next = words.Length;
                        }
                        else
                            values[i] = words[next++];
                    }

                    object result = method.Invoke(server, values);
                    Console.WriteLine(method.ReturnType == typeof(void) ? "ok" : Text(result));
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        if (parameters[i].ParameterType.IsByRef)
                            Console.WriteLine("  " + parameters[i].Name + " = " + Text(values[i]));
                    }
                }
                catch (Exception e)
                {
                    if (e is TargetInvocationException)
                        e = e.InnerException;
                    Console.WriteLine(e.GetType().FullName + ": " + e.Message);
                }
            }
            server.Dispose();
        }

        /// <summary>
        /// A parameter is an array where the app server's contract takes an object[] in its place.
        /// </summary>
        static bool IsArray(MethodInfo method, int index)
        {
            MethodInfo operation = typeof(IDataService).GetMethod(method.Name);
            if (operation == null)
                return false;
            Type type = operation.GetParameters()[index].ParameterType;
            return type == typeof(object[]) || type == typeof(object[]).MakeByRefType();
        }

        static string Text(object value)
        {
            if (value is byte[])
                return Encoding.UTF8.GetString((byte[])value);
            if (value is object[])
                return string.Join(", ", ((object[])value).Select(Text));
            return Convert.ToString(value);
        }
    }
}
