/*
 * Gives strongly typed access to the assembly's embedded resources. It holds a lazily created
 * ResourceManager for the resource set named "Brimerel.MassCalculator.Properties.Resources", an
 * overridable lookup culture, and one icon property that reads through both.
 */
namespace Brimerel.MassCalculator.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created on first access and reused afterwards. There is no lock,
                // so concurrent first calls may each create one; the last assignment is kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimerel.MassCalculator.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                // Leaving Culture null makes ResourceManager look resources up under the current
                // UI culture.
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Icon component {
            get {
                // GetObject returns null when no resource named "component" is found, and the cast
                // then yields null. A resource of any other type makes the cast throw
                // InvalidCastException.
                object obj = ResourceManager.GetObject("component", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
    }
}
