/*
 * Writes small assemblies to disk with Reflection.Emit, each test in its own temporary folder. It
 * checks that UISearcher.IsUI reads the UserInterface marker attribute from such a file. It also
 * checks that IsUI returns null for an assembly without the marker and for a file that is no
 * assembly at all. Dispose deletes the folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using branolix.m.UI;
using Xunit;

namespace branolix.Tests.UI
{
    public class UISearcherTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ui-" + Guid.NewGuid().ToString("N"));

        public UISearcherTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Any failure to delete is swallowed, so cleanup cannot fail a test.
            try { Directory.Delete(dir, true); } catch { }
        }

        // Writes a small assembly; with id it carries [assembly: UserInterface("Test UI", id)].
        // It holds no UserInterface subclass: that type needs WPF, which Mono lacks.
        private string BuildAssembly(string name, string id)
        {
            // Save access lets the assembly be written to dir instead of existing only in memory.
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, dir);
            ModuleBuilder module = assembly.DefineDynamicModule(name, name + ".dll");
            if (id != null)
            {
                // The attribute is bound through its (string, string) constructor, display name
                // first and then the ID; IsUI returns these as Name and ID.
                assembly.SetCustomAttribute(new CustomAttributeBuilder(
                    typeof(UserInterfaceAttribute).GetConstructor(new[] { typeof(string), typeof(string) }), new object[] { "Test UI", id }));
            }
            module.DefineType("TestUi.Plain", TypeAttributes.Public).CreateType();
            // Saved under the module's file name, so the returned path points at that module.
            assembly.Save(name + ".dll");
            return Path.Combine(dir, name + ".dll");
        }

        [Fact]
        public void UISearcher_reads_the_marker_of_a_user_interface_assembly()
        {
            string path = BuildAssembly("TestUi", "TestUi.Main");

            UIInfo info = UISearcher.IsUI(path);

            Assert.NotNull(info);
            Assert.Equal("Test UI", info.Name);
            Assert.Equal("TestUi.Main", info.ID);
            Assert.Equal(path, info.Path);
            Assert.Equal(dir, info.Directory);
        }

        [Fact]
        public void An_assembly_without_the_marker_or_no_assembly_at_all_is_no_user_interface()
        {
            string notAnAssembly = Path.Combine(dir, "Readme.dll");
            File.WriteAllText(notAnAssembly, "text");

            Assert.Null(UISearcher.IsUI(BuildAssembly("Plain", null)));
            Assert.Null(UISearcher.IsUI(notAnAssembly));
        }
    }
}
