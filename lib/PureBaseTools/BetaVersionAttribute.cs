using System;
using System.Reflection;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// Marks an assembly as a beta version. The program tells its users when one is loaded.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class BetaVersionAttribute : Attribute
    {
        /// <summary>
        /// Raised when an assembly marked as beta is loaded after the start.
        /// </summary>
        public static event EventHandler betaAssemblyLoadedEvent;

        static BetaVersionAttribute()
        {
            AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(CurrentDomain_AssemblyLoad);
        }

        static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            if (betaAssemblyLoadedEvent != null && isAssemblyBeta(args.LoadedAssembly))
            {
                betaAssemblyLoadedEvent(args.LoadedAssembly, EventArgs.Empty);
            }
        }

        /// <summary>
        /// True when the assembly carries this attribute.
        /// </summary>
        public static bool isAssemblyBeta(Assembly a_assembly)
        {
            return a_assembly != null && Attribute.IsDefined(a_assembly, typeof(BetaVersionAttribute));
        }

        /// <summary>
        /// True when any assembly loaded into the application domain is a beta version.
        /// </summary>
        public static bool isBetaAppDomain()
        {
            foreach (Assembly tmpAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (isAssemblyBeta(tmpAssembly))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
