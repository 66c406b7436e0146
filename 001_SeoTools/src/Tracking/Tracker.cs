/*
 * Collects anonymous usage events and hands them to a PostHog client, only while the
 * usage-statistics setting is on and an API key is configured. Init builds the client and a shared
 * set of environment properties, then on a worker thread fills in the distinct id and sends the
 * add-in-opened event; until that id exists every event is dropped. Each public helper maps one
 * user action to an event name, its properties and a dedupe key, and all of them pass through
 * Track, which caps how often each key is sent per session. BuildProperties merges the shared
 * environment, one-time person properties and the caller's properties. Shutdown and Disable both
 * detach the client atomically, so it is disposed only once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SeoTools.Store;
using SeoTools.Utils;

namespace SeoTools.Tracking
{
    /// <summary>
    /// Sends anonymous usage events to PostHog while the user allows usage statistics.
    /// </summary>
    public static class Tracker
    {
        private const char SuiteSeparator = '.';
        /// <summary>
        /// Upper bound on the number of distinct dedupe keys held in _tracked; once it is reached,
        /// events with new keys are dropped, while known keys keep their own limits.
        /// </summary>
        private const int MaxDedupeKeys = 1000;

        private static PostHogClient _client;
        /// <summary>
        /// Stays null until the background step in Init sets it, and Track sends nothing while it
        /// is null.
        /// </summary>
        private static string _distinctId;
        private static Dictionary<string, object> _environment;
        /// <summary>
        /// Is 0 until the first event is built and 1 after that; BuildProperties uses it to attach
        /// person properties exactly once.
        /// </summary>
        private static int _identified;

        /// <summary>
        /// Counts the events sent per dedupe key in this session; it is only accessed under a lock
        /// on itself.
        /// </summary>
        private static readonly Dictionary<string, int> _tracked = new Dictionary<string, int>();

        private static string BuildEnvironment
        {
            get { return "production"; }
        }

        // ===== Startup =====

        public static void Init()
        {
            try
            {
                if (!SeoToolsSettings.Instance.SendUsageStatistics)
                {
                    return;
                }

                if (string.IsNullOrEmpty(SeoToolsConfig.POSTHOG_API_KEY))
                {
                    return;
                }

                _client = new PostHogClient(SeoToolsConfig.POSTHOG_API_KEY, SeoToolsConfig.POSTHOG_HOST, null, 20, 500, null, null);

                _environment = new Dictionary<string, object>
                {
                    ["seotools_version"] = SeoToolsFunctions.SeoToolsVersion(),
                    ["excel_version"] = SeoToolsUtils.ExcelVersion(),
                    ["net_version"] = SeoToolsUtils.NetVersion(),
                    ["os_version"] = Environment.OSVersion.VersionString,
                };

                // The backfill, the fingerprint and the first event run on the thread pool, so
                // Init returns at once; AddinOpened must come after the fingerprint, or Track
                // would drop it.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        BackfillOptOut();
                        _distinctId = FingerPrint.Value();
                        AddinOpened();
                    }
                    catch (Exception e)
                    {
                        Ignore(e);
                    }
                });
            }
            catch (Exception e)
            {
                Ignore(e);
            }
        }

        public static void Shutdown()
        {
            // Exchange hands the client to one caller only, so a second Shutdown or a concurrent
            // Disable gets null and does not dispose it twice.
            var client = Interlocked.Exchange(ref _client, null);
            try
            {
                client?.Dispose();
            }
            catch (Exception e)
            {
                Ignore(e);
            }
        }

        public static void AddinOpened()
        {
            Track("addin_opened");
        }

        // ===== Spreadsheet functions =====

        public static void Function(string name)
        {
            Track("function_used", new Dictionary<string, object>
            {
                ["function"] = name,
            }, dedupeKey: "function_used:" + name);
        }

        // ===== Connectors =====

        public static void Connector(string fullIdentifier, string kind, bool fromDirectory)
        {
            var selectionHash = AnalyticsEvents.Fingerprint(fullIdentifier);

            // Connector ids are suite.name; the suite is the prefix before the first separator.
            var suiteId = fullIdentifier;
            // Example: "abc.def" gives index 3 and suite "abc". An id with no separator, with a
            // leading separator, or a null id keeps the whole id as the suite.
            var separatorIndex = fullIdentifier == null ? -1 : fullIdentifier.IndexOf(SuiteSeparator);
            if (separatorIndex > 0)
            {
                suiteId = fullIdentifier.Substring(0, separatorIndex);
            }

            // Local connectors report "(local)" instead of their id and suite, but they still send
            // the hash. The hash is also the dedupe key, so each connector counts once per
            // session.
            Track(
                "connector_used",
                new Dictionary<string, object>
                {
                    ["connector_id"] = fromDirectory ? fullIdentifier : "(local)",
                    ["suite_id"] = fromDirectory ? suiteId : "(local)",
                    ["connector_hash"] = selectionHash,
                    ["connector_type"] = kind,
                    ["source"] = fromDirectory ? "directory" : "local",
                },
                dedupeKey: "connector_used:" + selectionHash);
        }

        public static void ConnectorDirectory(string action, string category, string query, int resultCount)
        {
            // Deduped by action only, so with the default limit just the first use of each action
            // in a session is sent, whatever the category or query.
            Track("connector_directory_used", new Dictionary<string, object>
            {
                ["action"] = action,
                ["category"] = string.IsNullOrEmpty(category) ? null : category,
                ["has_query"] = !string.IsNullOrEmpty(query),
                ["query_length_bucket"] = AnalyticsEvents.LengthBucket(query),
                ["result_count_bucket"] = AnalyticsEvents.CountBucket(resultCount),
                ["zero_results"] = resultCount == 0,
            }, dedupeKey: "connector_directory_used:" + action);
        }

        public static void ConnectorInstalled(string suiteId)
        {
            Track("connector_installed", new Dictionary<string, object>
            {
                ["suite_id"] = suiteId,
            }, dedupeKey: "connector_installed:" + suiteId);
        }

        public static void ConnectorRemoved(string suiteId)
        {
            Track("connector_removed", new Dictionary<string, object>
            {
                ["suite_id"] = suiteId,
            }, dedupeKey: "connector_removed:" + suiteId);
        }

        // ===== Spider =====

        public static void SpiderStarted(string[] columns)
        {
            // There is no dedupe key here, so the key is the event name and only the first spider
            // start in a session is sent.
            var columnsUsed = columns ?? new string[0];

            Track("spider_started", new Dictionary<string, object>
            {
                ["columns"] = columnsUsed,
                ["column_count"] = columnsUsed.Length,
            });
        }

        // ===== Tools, screens and commands =====

        public static void Tool(string tool)
        {
            Track("tool_used", new Dictionary<string, object>
            {
                ["tool"] = tool,
            }, dedupeKey: "tool_used:" + tool);
        }

        public static void UiOpened(string screen)
        {
            Track("ui_opened", new Dictionary<string, object>
            {
                ["screen"] = screen,
            }, dedupeKey: "ui_opened:" + screen);
        }

        public static void Command(string command)
        {
            Track("command_invoked", new Dictionary<string, object>
            {
                ["command"] = command,
            }, dedupeKey: "command_invoked:" + command);
        }

        // ===== Sending =====

        public static void Track(string name, IDictionary<string, object> properties = null, string dedupeKey = null, int? maxEvents = 1)
        {
            // Read once into a local so that the checks and the Enqueue use the same client, even
            // if Shutdown or Disable clears the field in the meantime.
            var client = _client;
            if (client == null)
            {
                return;
            }

            if (SeoToolsUtils.IsInFunctionWizard())
            {
                return;
            }

            if (_distinctId == null)
            {
                return;
            }

            // The setting is checked on every event. Turning it off at runtime drops this event
            // and tears down the client, so later calls return at the null check.
            if (!SeoToolsSettings.Instance.SendUsageStatistics)
            {
                Disable();
                return;
            }

            var key = dedupeKey ?? name;

            lock (_tracked)
            {
                int count;
                bool known = _tracked.TryGetValue(key, out count);

                // A null maxEvents means no limit per key, though the key still counts toward
                // MaxDedupeKeys. Example: calling Function("SUM") twice with the default of 1
                // sends once, because the second call finds count 1 and returns.
                if (maxEvents.HasValue && count >= maxEvents.Value)
                {
                    return;
                }

                if (!known && _tracked.Count >= MaxDedupeKeys)
                {
                    return;
                }

                // The slot is taken before Enqueue, so an event whose Enqueue throws still counts
                // toward its limit.
                _tracked[key] = count + 1;
            }

            try
            {
                client.Enqueue(new PostHogEvent
                {
                    Name = name,
                    Properties = BuildProperties(properties),
                });
            }
            catch (Exception e)
            {
                Ignore(e);
            }
        }

        private static void Disable()
        {
            var client = Interlocked.Exchange(ref _client, null);
            if (client == null)
            {
                return;
            }

            // Disposal runs on the thread pool, so Track returns without waiting for it.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    client.Dispose();
                }
                catch (Exception e)
                {
                    Ignore(e);
                }
            });
        }

        private static void BackfillOptOut()
        {
            try
            {
                // Writes the setting only when the stored settings have no SendUsageStatistics
                // attribute; a stored value is left as it is.
                if (SeoToolsSettings.Instance.GetRoot()?.Attribute("SendUsageStatistics") != null)
                {
                    return;
                }

                SeoToolsSettings.Instance.SendUsageStatistics = true;
            }
            catch (Exception e)
            {
                Ignore(e);
            }
        }

        private static void Ignore(Exception e)
        {
        }

        private static Dictionary<string, object> BuildProperties(IDictionary<string, object> properties)
        {
            var environment = _environment;
            var licenseStatus = StoreManager.Instance.LicenseStatus;

            // Keys are layered: base values first, then the environment, then the caller's
            // properties last, so a caller key with the same name overrides the earlier ones.
            var result = new Dictionary<string, object>
            {
                ["distinct_id"] = _distinctId,
                ["license_status"] = licenseStatus,
                ["environment"] = BuildEnvironment,
            };

            if (environment != null)
            {
                foreach (var pair in environment)
                {
                    result[pair.Key] = pair.Value;
                }
            }

            // Person properties are set once, with the first event of the session.
            if (Interlocked.Exchange(ref _identified, 1) == 0)
            {
                // Copied so that adding license and environment here does not change the shared
                // _environment dictionary.
                var personProperties = environment != null
                    ? new Dictionary<string, object>(environment)
                    : new Dictionary<string, object>();
                personProperties["license_status"] = licenseStatus;
                personProperties["environment"] = BuildEnvironment;
                result["$set"] = personProperties;
            }

            if (properties != null)
            {
                foreach (var pair in properties)
                {
                    result[pair.Key] = pair.Value;
                }
            }

            return result;
        }
    }
}
