/*
 * Loads goods configuration records from JSON embedded resources whose names start with the entry
 * assembly name plus ".Resources.Goods.". GetTxtFile turns a short name into a full resource name
 * and reads it as text, and GetGoodsConfigItem deserialises that text. GetAllGoodsConfigItems
 * walks every matching resource, swaps one product id when an A/B test role applies, and returns
 * the items as an array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Torlavex.AppBase;
using Newtonsoft.Json;

namespace PictureViewer.Helper
{
    internal static class GoodsResourceHelper
    {
        /// <summary>
        /// Computed once from the entry assembly; because it is settable, later lookups can be
        /// pointed at another resource prefix.
        /// </summary>
        public static string PrefixResourcePrefixName { get; set; } = Assembly.GetEntryAssembly().GetName().Name + ".Resources.Goods.";

        public static string GetTxtFile(string name, Assembly assembly)
        {
            // Both steps skip names that already have the suffix or prefix. "Vip" becomes prefix +
            // "Vip.json", and a full manifest name passes through unchanged.
            if (!name.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                name += ".json";
            }
            if (!name.StartsWith(PrefixResourcePrefixName, StringComparison.OrdinalIgnoreCase))
            {
                name = PrefixResourcePrefixName + name;
            }
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                {
                    // A missing resource gives null rather than an exception.
                    return null;
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public static GoodsConfigItem GetGoodsConfigItem(string name, Assembly assembly)
        {
            return JsonConvert.DeserializeObject<GoodsConfigItem>(GetTxtFile(name, assembly));
        }

        public static GoodsConfigItem[] GetAllGoodsConfigItems(Assembly assembly)
        {
            List<GoodsConfigItem> items = new List<GoodsConfigItem>();
            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                if (resourceName.StartsWith(PrefixResourcePrefixName, StringComparison.OrdinalIgnoreCase))
                {
                    GoodsConfigItem item = GetGoodsConfigItem(resourceName, assembly);
                    if (item != null)
                    {
                        // The swap runs only when Platforms is non-empty and its first entry has
                        // its default value. The loop bound is Platforms.Length but it indexes
                        // GoodsDataCollection, so that collection needs at least as many entries.
                        if (item.Platforms.Length != 0 && item.Platforms[0] == default)
                        {
                            for (int i = 0; i < item.Platforms.Length; i++)
                            {
                                // Under role "a" of this test, entries with that product id get
                                // the test product id before the item is collected.
                                if (AppManager.Current.ABTest.IsRole("MicrosoftContinuousSubscription_0926", "a") && item.GoodsDataCollection[i].Id.Equals("STORE_PRODUCT_ID"))
                                {
                                    item.GoodsDataCollection[i].Id = "STORE_TEST_PRODUCT_ID";
                                }
                            }
                        }
                        items.Add(item);
                    }
                }
            }
            return items.ToArray();
        }

        public static GoodsConfigItem[] GetAllGoodsConfigItems()
        {
            // Uses the entry assembly, the same assembly whose name forms the default prefix.
            return GetAllGoodsConfigItems(Assembly.GetEntryAssembly());
        }
    }
}
