using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using FrescoService.Models;
using FrescoService.Properties;
using FrescoService.BRASATECWebService;
using FrescoService.Utility;
using MoreLinq;
using NLog;

namespace FrescoService.Services
{
    public class UpdateService
    {
        private readonly FixedBrasatecWebService webservice;
        private readonly UpdateRegistrationInfo registration;
        private readonly string toolversion = string.Empty;

        public UpdateService()
        {
            webservice =
                new FixedBrasatecWebService(
                    Settings.Default.UpdateServiceUrl,
                    10000, null);

            // This tool version is sent with every revision and revision list request.
            toolversion = "0";
            registration = new UpdateRegistrationInfo("REGISTRATION_KEY_PLACEHOLDER", "site", "address", "city",
                "state", "zip", "name", "phone", "email");
        }

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Check if the BRASATEC WebService is available
        /// </summary>
        /// <returns></returns>
        public bool Ping()
        {
            // Only a WebException is turned into false; other exceptions from the client
            // propagate.
            try
            {
                return this.webservice.Ping();
            }
            catch (WebException e)
            {
                Log.Warn(e, $"Unable to ping the {nameof(FixedBrasatecWebService)} web service");
                return false;
            }
        }

        public Task PingAsync()
        {
            var tcs = new TaskCompletionSource<bool>();

            PingCompletedEventHandler handler = null;
            handler = delegate(object sender, PingCompletedEventArgs e)
            {
                // All callers share one client and one event, so a completion is handled only when
                // its user state is this call's own task source.
                if (e.UserState == tcs)
                {
                    // Unsubscribing once matched keeps the handler from outliving its call and
                    // from firing again for later requests.
                    this.webservice.PingCompleted -= handler;

                    if (e.Cancelled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else if (e.Error != null)
                    {
                        tcs.TrySetException(e.Error);
                    }
                    else
                    {
                        tcs.TrySetResult(e.Result);
                    }
                }
            };
            this.webservice.PingCompleted += handler;

            this.webservice.PingAsync(tcs);
            return tcs.Task;
        }

        public bool Register(UpdateRegistrationInfo info, string channelName, string productName)
        {
            // Registration sends the supplied info, while revision queries in this class always
            // use the registration held in this instance.
            return this.webservice.Register3(channelName, productName, info.Auth, info.Site, info.Address, info.City,
                info.State, info.Zip, info.Contact, info.Phone, info.Email);
        }

        /// <summary>
        /// Checks the update web service for a firmware update for a product
        /// </summary>
        /// <remarks>
        /// Channels: Used for release testing 
        /// Internal
        /// Beta    
        /// Release
        /// </remarks>
        /// <param name="channelName">update channel name could be internal, beta or release</param>
        /// <param name="productName">the product name string</param>
        /// <param name="productCurrentVersion">the current version of the product's firmware</param>
        /// <returns>true if an update is available</returns>
        public bool IsUpdateAvailable(string channelName, string productName, string productCurrentVersion)
        {
            var latestRevision = GetLatestVersion(channelName, productName);

            var currentNumericVersion = new NumericVersion(productCurrentVersion);
            var latestNumericVersion = new NumericVersion(latestRevision);

            // A missing or empty latest revision never counts as an update, whatever the current
            // version is.
            if (!string.IsNullOrEmpty(latestRevision) && latestNumericVersion > currentNumericVersion)
                return true;

            return false;
        }

        /// <summary>
        /// Gets latest production version from server
        /// </summary>
        /// <param name="channelName">one of internal, beta or production</param>
        /// <param name="productName">model number ie. S7000-PROX-G (without post-production identifier)</param>
        /// <returns>bundle version string or null</returns>
        public string GetLatestVersion(string channelName, string productName)
        {
            try
            {
                var availableVersions = GetProductRevisionList(channelName, productName);

                // GetProductRevisionList never returns null itself; an empty list means the
                // service has no revisions, so there is no latest version.
                if (availableVersions == null || availableVersions.Length < 1) return null;

                return MaxVersion(availableVersions);
            }
            catch (WebException e)
            {
                Log.Warn(e,
                    $"Unable to acquire the latest version  on the {channelName} channel for product {productName} from the {nameof(BRASATECWebService)} web service");
            }

            return null;
        }

        public static string MaxVersion(IEnumerable<string> revisions)
        {
          
            // Each revision is keyed by its parsed Version; unparseable strings get a null key,
            // which the default comparer ranks below any parsed version. If none parse, every key
            // ties and the first revision wins; FirstOrDefault also picks the first of tied maxima
            // and gives null on empty input.
            var res = revisions.MaxBy(i =>
            {
                Version ver;
              
                if (!Version.TryParse(i, out ver))
                {
                    return null;
                }

                return ver;
            }).FirstOrDefault();

            return res;
        }

        /// <summary>
        /// Gets bundle data from server
        /// </summary>
        /// <param name="channelName">one of internal, beta or production</param>
        /// <param name="productName">product model number</param>
        /// <param name="productRequestedVersion">version number string</param>
        /// <returns>byte[] with bundle data</returns>
        public byte[] GetProductRevision(string channelName, string productName, string productRequestedVersion)
        {
            // Only a WebException causes a retry, for up to three attempts; any other exception
            // propagates. A null response is logged and returned at once without retrying.
            var tries = 0;
            while (tries < 3)
            {
                try
                {
                    var rev = this.webservice.GetProductRev2(channelName, this.registration.Auth, productName,
                        productRequestedVersion, string.Empty,
                        this.toolversion);

                    if (rev == null)
                    {
                        Log.Warn($"No update for {channelName} channel firmware version {productRequestedVersion} for product type {productName} from update service");
                    }
                    return rev;
                }
                catch (WebException e)
                {
                    Log.Warn(e,
                        $"Unable to acquire product revision data on the {channelName} channel for product {productName} from the {nameof(BRASATECWebService)} web service");
                    tries++;
                }
            }
            // Reached only after three consecutive web failures.
            return null;
        }

        /// <summary>
        /// Retrieves product revision information from the registration web service
        /// </summary>
        /// <param name="channelName">update channel name could be internal, beta or release</param>
        /// <param name="productName">the product name string</param>
        /// <param name="productRequestedVersion">the specific version of the product for which you would like to retrieve data</param>
        /// <returns></returns>
        public Task<byte[]> GetProductRevisionAsync(string channelName, string productName, string productRequestedVersion)
        {
            var tcs = new TaskCompletionSource<byte[]>();

            GetProductRev2CompletedEventHandler handler = null;
            handler = delegate(object sender, GetProductRev2CompletedEventArgs e)
            {
                // The match on this call's task source keeps concurrent revision downloads from
                // completing each other's tasks.
                if (e.UserState == tcs)
                {
                    this.webservice.GetProductRev2Completed -= handler;

                    if (e.Cancelled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else if (e.Error != null)
                    {
                        tcs.TrySetException(e.Error);
                    }
                    else
                    {
                        tcs.TrySetResult(e.Result);
                    }
                }
            };
            this.webservice.GetProductRev2Completed += handler;

            this.webservice.GetProductRev2Async(channelName, this.registration.Auth, productName,
                productRequestedVersion, string.Empty, this.toolversion, tcs);

            return tcs.Task;
        }

        /// <summary>
        /// Retrieves an array of product revision information from the registration web service
        /// </summary>
        /// <param name="channelName">update channel name could be internal, beta or release</param>
        /// <param name="productName">the product name string</param>
        /// <returns></returns>
        public string[] GetProductRevisionList(string channelName, string productName)
        {
            var filterList = new string[0][];
            // A null response is replaced with an empty array, so callers can check Length without
            // a null check. Web exceptions are not caught here.
            return this.webservice.GetProductRevList3(channelName, this.registration.Auth, productName,
                       string.Empty, this.toolversion, true, filterList) ?? new string[0];
        }

        /// <summary>
        /// Retrieves an array of product revision information from the registration web service
        /// </summary>
        /// <param name="channelName">update channel name could be internal, beta or release</param>
        /// <param name="productName">the product name string</param>
        /// <returns></returns>
        public async Task<IEnumerable<string>> GetProductRevisionListAsync(string channelName, string productName)
        {
            var filterList = new string[0][];

            var tcs = new TaskCompletionSource<IEnumerable<string>>();

            GetProductRevList3CompletedEventHandler handler = null;
            handler = delegate(object sender,
                GetProductRevList3CompletedEventArgs e)
            {
                // The match on this call's task source separates concurrent list requests that
                // share the completed event.
                if (e.UserState == tcs)
                {
                    this.webservice.GetProductRevList3Completed -= handler;

                    if (e.Cancelled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else if (e.Error != null)
                    {
                        tcs.TrySetException(e.Error);
                    }
                    else
                    {
                        // A null result becomes an empty sequence, so awaiting callers never
                        // receive null.
                        tcs.TrySetResult(e.Result ?? new string[0]);
                    }
                }
            };
            this.webservice.GetProductRevList3Completed += handler;

            this.webservice.GetProductRevList3Async(channelName, this.registration.Auth, productName,
                string.Empty, this.toolversion, true, filterList, tcs);

            return await tcs.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the latest version of the product available from the update web service
        /// </summary>
        /// <param name="channelName">update channel name could be internal, beta or release</param>
        /// <param name="productNames">a collection of the product name strings</param>
        /// <param name="versions">the collection of latest versions</param>
        /// <returns></returns>
        public bool GetLatestVersions(string channelName, string[] productNames, out string[] versions)
        {
            // On every false return, versions stays null.
            versions = null;

            if (string.IsNullOrEmpty(channelName))
                return false;

            if (productNames == null)
                return false;

            if (productNames.Length == 0)
                return false;

            versions = new string[productNames.Length];

            // Each distinct product is queried once, and its result is copied to every index
            // holding that name, so duplicates share one request and one value.
            foreach (var product in productNames.Distinct().ToArray())
            {
                var currentProductVersion = GetLatestVersion(channelName, product);

                for (var i = 0; i < productNames.Length; ++i)
                {
                    if (productNames[i] == product)
                    {
                        // A product with no version gets an empty string, so on success the array
                        // holds no nulls and keeps the order of productNames.
                        if (currentProductVersion == null)
                        {
                            versions[i] = string.Empty;
                        }
                        else
                        {
                            versions[i] = currentProductVersion;
                        }
                    }
                }
            }

            return true;
        }

        public enum SortDirection
        {
            Ascending,
            Descending
        }

        public bool GetSortedProductRevisionList(string channelName, string productName, out string[] versions,
            SortDirection sortDirection)
        {
            versions = null;

            if (string.IsNullOrEmpty(channelName))
                return false;

            if (string.IsNullOrEmpty(productName))
                return false;

            versions = GetProductRevisionList(channelName, productName);

            if (versions == null)
                return false;

            // An empty list returns false but leaves versions as an empty array rather than null.
            if (versions.Length == 0)
                return false;

            IComparer comparer = new SpecialSorter();

            // Descending order is the ascending special sort reversed, so ties keep reversed
            // relative positions.
            Array.Sort(versions, comparer);
            if (sortDirection == SortDirection.Descending)
            {
                Array.Reverse(versions);
            }

            return true;
        }

        /// <summary>
        /// SpecialSorter deals with mix of alpha and numeric sorting. ie. 1.1C19 will fall into proper place after 1.1C2.
        /// 
        /// The problem the special sorting is intended to address is:
        /// By default, string-based comparisons are performed on the basis of the Unicode values of each character contained 
        /// in the string. If the string contained nothing but capital alphabetic characters, this would work fine, because we 
        /// could rely on, for example, 'A' = 65 and 'B' = 66, so alphanumeric sorting would work, if all we had was single 
        /// characters. When we have strings, like "Letter B" and "Letter BB", then the string needs to be broken down 
        /// character-by-character. When we arrive at either the 'space' or the second 'B', sorting cannot continue, because 
        /// the only possible sorting of these strings is by their alphanumeric character. There is no magical alphanumeric 
        /// translation, because then the string "B" would have to equal "BB" or the number "2".
        /// </summary>
        private class SpecialSorter : IComparer
        {
            /// <summary>
            /// A null or non-string on either side compares as equal rather than throwing.
            /// </summary>
            public int Compare(object x, object y)
            {
                var s1 = x as string;

                if (s1 == null)
                {
                    return 0;
                }

                var s2 = y as string;

                if (s2 == null)
                {
                    return 0;
                }

                var len1 = s1.Length;
                var len2 = s2.Length;
                var marker1 = 0;
                var marker2 = 0;

                // Walk through two the strings with two markers.
                while (marker1 < len1 && marker2 < len2)
                {
                    var ch1 = s1[marker1];
                    var ch2 = s2[marker2];

                    // Some buffers we can build up characters in for each chunk.
                    var space1 = new char[len1];
                    var loc1 = 0;

                    var space2 = new char[len2];
                    var loc2 = 0;

                    // Walk through all following characters that are digits or
                    // characters in BOTH strings starting at the appropriate marker.
                    // Collect char arrays.
                    do
                    {
                        space1[loc1++] = ch1;
                        marker1++;

                        if (marker1 >= len1)
                        {
                            break;
                        }

                        ch1 = s1[marker1];
                    } while (char.IsDigit(ch1) == char.IsDigit(space1[0]));

                    do
                    {
                        space2[loc2++] = ch2;
                        marker2++;

                        if (marker2 >= len2)
                        {
                            break;
                        }

                        ch2 = s2[marker2];
                    } while (char.IsDigit(ch2) == char.IsDigit(space2[0]));

                    // If we have collected numbers, compare them numerically.
                    // Otherwise, if we have strings, compare them alphabetically.
                    var str1 = new string(space1);
                    var str2 = new string(space2);

                    int result;

                    // Runs are compared as numbers only when both runs are digits; a digit run
                    // against a text run falls back to ordinal string comparison.
                    if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
                    {
                        var thisNumericChunk = int.Parse(str1);
                        var thatNumericChunk = int.Parse(str2);
                        result = thisNumericChunk.CompareTo(thatNumericChunk);
                    }
                    else
                    {
                        result = str1.CompareTo(str2);
                    }

                    if (result != 0)
                    {
                        return result;
                    }
                }

                // All compared runs were equal, so the shorter string orders first; equal lengths
                // give 0.
                return len1 - len2;
            }
        }
    }
}
