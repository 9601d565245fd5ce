using Newtonsoft.Json;
using Sentry;
using Squirrel;
using System;
using System.Threading.Tasks;

namespace MelneZo
{
    public class Updater : IDisposable
    {
        public static bool IsBusy { get; private set; }

        UpdateManager mgr;

        public Updater()
        {
            mgr = new UpdateManager(RunnerSettings.UpdateDir, "MelneZo", null);

            // IsBusy is static, so it reflects the most recently created or disposed Updater, not
            // a count of live ones.
            IsBusy = true;
        }

        public static bool Integration()
        {
            bool result = false;
            try
            {
                using (var mgr = new UpdateManager(RunnerSettings.UpdateDir, "MelneZo", null))
                {
                    // Any exception is reported to Sentry and the result stays false, so startup
                    // goes on.
                    result = mgr.CustomSquirrelIntegration();
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(new Exception("Updater integration failed on startup", ex));
            }
            return result;
        }

        internal async Task<bool> NewVersion()
        {
            var updateInfo = await mgr.CheckForUpdateNoUpdaterIntention(false, null);

            var newVersion = updateInfo.FutureReleaseEntry?.Version;
            var currentVersion = updateInfo.CurrentlyInstalledVersion?.Version;

            // if we throw comparing to the 1st release, we'll just end up here and allow for a new release
            try
            {
                // Either version can be null when there is no release or no install. Any failure
                // while casting or comparing falls through to the catch and counts as a new
                // version.
                if ((SemanticVersion)newVersion > (SemanticVersion)currentVersion)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return true;
            }

            return false;
        }

        internal async Task<bool> Update()
        {
            var updateInfo = await mgr.UpdateApp(percent => { });

            // A null result, or one with no entry string, means nothing was installed.
            if (updateInfo?.EntryAsString != null)
            {
                return true;
            }
            return false;
        }

        public void Dispose()
        {
            mgr.Dispose();
            IsBusy = false;
        }
    }
}
