using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// Resource lookups through the program's Properties.Resources classes: each .resx must be
    /// embedded under the name its class's ResourceManager asks for, and hold every key the class reads.
    /// </summary>
    public class ViewsTests
    {
        [Fact]
        public void EveryPropertiesResourcesLookupFindsItsResource()
        {
            Assembly program = typeof(MELDARIA.LANVEMEX.Data.UnitIDType).Assembly;
            List<string> missing = new List<string>();
            int nClasses = 0;
            Type[] types;
            try { types = program.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types; }   // WPF views don't load under Mono
            foreach (Type t in types)
            {
                if (t == null || t.Name != "Resources" || t.Namespace == null || !t.Namespace.EndsWith(".Properties"))
                    continue;
                nClasses++;
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (p.Name == "ResourceManager" || p.Name == "Culture")
                        continue;
                    object value = null;
                    try { value = p.GetValue(null, null); }
                    catch (TargetInvocationException) { }
                    if (value == null)
                        missing.Add(t.Namespace + ".Resources." + p.Name);
                }
            }
            Assert.True(nClasses > 0);
            Assert.Empty(missing);
        }
    }
}
