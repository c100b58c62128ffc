/*
 * Looks up transform text from file-based resources named TransformerResources, kept in a
 * Resources folder beside the entry program, and returns the key itself when a string is missing.
 * The resource manager is static and is created by the first instance only. Each instance keeps
 * its own culture, taken from the creating thread and changeable with SetCulture.
 */
using System;
using System.Text;
using System.Resources;
using System.Globalization;
using System.Threading;
using System.Reflection;

namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
   public class TransformerResMgr
   {
      private static readonly String Path = GetApplicationPath()+"\\";
      private static ResourceManager _rMgr;
      private static bool _rmInitialized = false;
      private System.Globalization.CultureInfo m_ci;

      /// <summary>
      /// Cuts the entry assembly's location at its last directory separator; returns an empty
      /// string when there is no entry assembly.
      /// </summary>
      public static string GetApplicationPath()
      {
         Assembly res = System.Reflection.Assembly.GetEntryAssembly();
         // no entry assembly when a host that is not a managed program loads the library
         string location = res == null ? null : res.Location;
         if (location != null)
         {
            int index = location.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            return location.Substring(0, index);
         }
         else
            return "";
      }

      public TransformerResMgr()
      {
         m_ci = System.Threading.Thread.CurrentThread.CurrentCulture;
         if (_rmInitialized == false)
         {
            _rMgr = ResourceManager.CreateFileBasedResourceManager("TransformerResources", Path + "Resources", null);
            _rmInitialized = true;
         }
      }

      public string GetString(string keyword)
      {
         // Use the customized code for getting the transform resource strings to avoid the DLL lock problem
         String val = _rMgr.GetString(keyword, m_ci);

         if (val == null)
         {
            val = keyword;
         }

         return val;
      }

      public void SetCulture(System.Globalization.CultureInfo ci)
      {
         m_ci = ci;
      }
   }
}
