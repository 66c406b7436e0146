/*
 * The part of the ribbon's state that the task panes reach without the rest of the ribbon: the
 * IRibbonUI that OnLoad keeps, the connector-manager badge suffix with its main-thread update,
 * and the per-window backstage flags that OnShowBackStage and OnHideBackStage set (Ribbon.cs).
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using ExcelDna.Integration.CustomUI;
using SeoTools.Utils;

namespace SeoTools.UI
{
    public partial class Ribbon
    {
        /// <summary>
        /// Shared by all instances and read by GetManageImage: "loading" overlays a loading icon,
        /// "0" shows the plain icon, and any other value is drawn as a number badge.
        /// </summary>
        private static string _updatedCountImgSuffix = "loading";

        /// <summary>
        /// The new value and the invalidation go in one main-thread action, so GetManageImage,
        /// which Excel calls again after invalidation, already sees the new suffix; only
        /// ConnectorsManagerButton is invalidated, so only its image is re-queried.
        /// </summary>
        public static async Task UpdateCountImgSuffixOnMainThread(string newValue)
        {
            await SeoToolsUtils.WaitableRunOnMainThread(() =>
            {
                _updatedCountImgSuffix = newValue;
                _ribbon.InvalidateControl("ConnectorsManagerButton");
            }).WaitAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Keyed by Excel window handle so each window keeps its own backstage state; a window with
        /// no entry has not yet shown backstage.
        /// </summary>
        internal static readonly ConcurrentDictionary<IntPtr, bool> IsShowingBackStage = new ConcurrentDictionary<IntPtr, bool>();

        /// <summary>
        /// Static so the static invalidation helpers can reach it; OnLoad sets it.
        /// </summary>
        private static IRibbonUI _ribbon { get; set; }
    }
}
