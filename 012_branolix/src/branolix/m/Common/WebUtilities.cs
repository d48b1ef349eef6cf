/*
 * Fetches web and local resources and checks whether a stored copy is still current, for callers
 * that keep an HttpResource around. Every GetHttpResourceStatus overload funnels into the
 * seven-argument version, and every GetHttpResource overload into the five-argument one, filling
 * in false for default credentials and Basic auth. Both build a request with a five-second timeout
 * and a cache bypass, attach credentials and an optional proxy, and go through GetResponse so that
 * 4xx and 5xx answers come back as responses rather than exceptions. The HttpResource that
 * GetHttpResource returns carries the date and size that GetHttpResourceStatus later compares with
 * the server's headers.
 */
using System;
using System.Linq;

using System.Net;

using System.Text;
using System.Net.Cache;
using System.Net.Security;
using System.IO;
using System.Reflection;
using System.ServiceModel.Syndication;
using System.Windows;



namespace branolix.m.Common
{
    public static class WebUtilities
    {
        /// <summary>
        /// Built once, when the class is first used, from the four parts of the executing
        /// assembly's version. It is sent as the User-Agent header on remote requests, and because
        /// it is a public field, callers can replace it.
        /// </summary>
        public static String UserAgent = String.Format(
            "branolix mFramework/{0}.{1}.{2}.{3} (compatible; http://www.branolix.example)",
            Assembly.GetExecutingAssembly().GetName().Version.Major,
            Assembly.GetExecutingAssembly().GetName().Version.Minor,
            Assembly.GetExecutingAssembly().GetName().Version.Build,
            Assembly.GetExecutingAssembly().GetName().Version.Revision);

        /// <summary>
        /// When true, a leading UTF-8 byte order mark (EF BB BF) is cut from fetched content before
        /// decoding, for local and remote resources alike. It is read on each fetch, so a change
        /// affects only later calls.
        /// </summary>
        public static Boolean RemoveUtf8Bom = false;

        public static HttpResourceStatus GetHttpResourceStatus(HttpResource resource, NetworkCredential credential, IWebProxy proxy)
        {
            return GetHttpResourceStatus(resource, credential, proxy, false);
        }

        public static HttpResourceStatus GetHttpResourceStatus(HttpResource resource, NetworkCredential credential, IWebProxy proxy, Boolean useDefaultCredentials)
        {
            return GetHttpResourceStatus(resource.LastMofified, resource.Size, resource.Uri, credential, proxy, useDefaultCredentials);
        }

        public static HttpResourceStatus GetHttpResourceStatus(HttpResource resource, NetworkCredential credential, IWebProxy proxy, Boolean useDefaultCredentials, Boolean useApacheBasicAuth)
        {
            return GetHttpResourceStatus(resource.LastMofified, resource.Size, resource.Uri, credential, proxy, useDefaultCredentials, useApacheBasicAuth);
        }

        public static HttpResourceStatus GetHttpResourceStatus(DateTime lastModified, long size, Uri resource, NetworkCredential credential, IWebProxy proxy)
        {
            return GetHttpResourceStatus(lastModified, size, resource, credential, proxy, false);
        }

        public static HttpResourceStatus GetHttpResourceStatus(DateTime lastModified, long size, Uri resource, NetworkCredential credential, IWebProxy proxy, Boolean useDefaultCredentials)
        {
            return GetHttpResourceStatus(lastModified, size, resource, credential, proxy, useDefaultCredentials, false);
        }

        /// <summary>
        /// Decides Modified, Current or Undefined from a HEAD answer. It compares the server's
        /// Content-Length with size first and its Last-Modified with lastModified second. A size of
        /// zero or less, or a lastModified of DateTime.MinValue, means the caller has no stored
        /// value. Any case the checks below do not settle ends as Undefined.
        /// </summary>
        public static HttpResourceStatus GetHttpResourceStatus(DateTime lastModified, long size, Uri resource, NetworkCredential credential, IWebProxy proxy, Boolean useDefaultCredentials, Boolean useApacheBasicAuth)
        {
            // Local files carry no HTTP status
            if (resource.Scheme == Uri.UriSchemeFile)
            {
                return HttpResourceStatus.Undefined;
            }

            // Create HttpWebRequest
            WebRequest request = WebRequest.Create(resource);
            request.Method = "HEAD"; // HEAD only fetches the headers, which carry the size and modification time
            request.Timeout = 5000;
            ((HttpWebRequest)request).UserAgent = UserAgent;
            // BypassCache sends the request to the server, so a locally cached answer can't report
            // the resource as unchanged.
            request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
            request.UseDefaultCredentials = useDefaultCredentials;
            // The credential argument is used only when default credentials are off; with
            // useDefaultCredentials true it is ignored.
            if (credential != null && !useDefaultCredentials)
            {
                request.PreAuthenticate = true;
                request.AuthenticationLevel = AuthenticationLevel.MutualAuthRequested;
                if (useApacheBasicAuth)
                {
                    String domainUserName = String.Empty;
                    if (credential.Domain != null && credential.Domain.Length > 0)
                    {
                        domainUserName = credential.Domain + "\\";
                    }
                    String clearCredential = domainUserName + credential.UserName + ":" + credential.Password;
                    // Encoding.Default is the system's ANSI code page, so any non-ASCII characters
                    // in the credentials are encoded with that page.
                    String encodedCredential = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(clearCredential));
                    request.Headers.Add("Authorization", "Basic " + encodedCredential);
                }
                request.Credentials = credential;
            }

            if (proxy != null)
            {
                request.Proxy = proxy;
            }

            // GetResponse rethrows network failures such as a timeout, so those leave this method
            // as exceptions rather than as Undefined.
            HttpWebResponse response = GetResponse(request);
            try
            {
                // A HEAD answer has no body, so the response can be closed at once; only the
                // status and headers are read below.
                response.Close();

                if (response.StatusCode >= HttpStatusCode.BadRequest)
                {
                    return HttpResourceStatus.Undefined;
                }

                // Sizes are compared only when both sides know them: a stored 1000 against a
                // header of 1200 gives Modified, while equal sizes go on to the date check. A
                // header length of -1 (none sent) with a nonzero length, or a stored size of zero
                // or less, skips both branches and ends as Undefined.
                if (response.ContentLength > 0 && size > 0)
                {
                    if (response.ContentLength != size)
                    {
                        return HttpResourceStatus.Modified;
                    }
                    else
                    {
                        // With equal sizes but no Last-Modified header, or no stored date, the
                        // resource counts as Current.
                        if (response.Headers.AllKeys.Contains("Last-Modified"))
                        {
                            if (lastModified != DateTime.MinValue)
                            {
                                if (response.LastModified != lastModified)
                                {
                                    return HttpResourceStatus.Modified;
                                }
                                else
                                {
                                    return HttpResourceStatus.Current;
                                }
                            }
                        }
                        return HttpResourceStatus.Current;
                    }
                }
                else if(response.ContentLength == 0)
                {
                    // A zero-length answer leaves only the dates to decide; without the header or
                    // a stored date it ends as Undefined.
                    if (response.Headers.AllKeys.Contains("Last-Modified"))
                    {
                        if (lastModified != DateTime.MinValue)
                        {
                            if (response.LastModified != lastModified)
                            {
                                return HttpResourceStatus.Modified;
                            }
                            else
                            {
                                return HttpResourceStatus.Current;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Close the response to free resources
                if (response != null)
                {
                    response.Close();
                }
            }

            // Fail save - if not exception, etc. detectable - assume undefined status.
            return HttpResourceStatus.Undefined;
        }
        
        
        public static HttpResource GetHttpResource(Uri resource, NetworkCredential credential, IWebProxy proxy)
        {
            return GetHttpResource(resource, credential, proxy, false);
        }

        public static HttpResource GetHttpResource(Uri resource, NetworkCredential credential, IWebProxy proxy, Boolean useDefaultCredentials)
        {
            return GetHttpResource(resource, credential, proxy, useDefaultCredentials, false);
        }
      
        /// <summary>
        /// Downloads the resource and wraps its content as both text and bytes. Local file URIs are
        /// read from disk, taking the current time as their date and the byte count as their size.
        /// Remote ones take the server's Last-Modified and Content-Length. A missing file or a
        /// 4xx/5xx answer gives DateTime.MinValue, size -1 and empty content.
        /// </summary>
        public static HttpResource GetHttpResource(Uri resource, NetworkCredential credential, IWebProxy proxy, Boolean useDefaultCredential, Boolean useApacheBasicAuth)
        {
            WebRequest request = WebRequest.Create(resource);

            request.Method = "GET";
            request.Timeout = 5000;
            request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);

            // User agent, credentials and proxy apply only to remote requests, since a file URI
            // does not produce an HttpWebRequest.
            if (resource.Scheme != Uri.UriSchemeFile)
            {
                ((HttpWebRequest)request).UserAgent = UserAgent;
                request.UseDefaultCredentials = useDefaultCredential;
                if (credential != null && !useDefaultCredential)
                {
                    request.PreAuthenticate = true;
                    request.AuthenticationLevel = AuthenticationLevel.MutualAuthRequested;
                    if (useApacheBasicAuth)
                    {
                        String domainUserName = String.Empty;
                        if (credential.Domain != null && credential.Domain.Length > 0)
                        {
                            domainUserName = credential.Domain + "\\";
                        }
                        String clearCredential = domainUserName + credential.UserName + ":" + credential.Password;
                        String encodedCredential = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(clearCredential));
                        request.Headers.Add("Authorization", "Basic " + encodedCredential);
                    }
                    request.Credentials = credential;
                }

                if (proxy != null)
                {
                    request.Proxy = proxy;
                }
            }

            if (resource.Scheme == Uri.UriSchemeFile)
            {
                // Immediate return for local files.
                FileWebResponse response = null;
                try
                {
                    // The path is unescaped so names containing %20 and the like match the file on
                    // disk. The file is opened only once it is known to exist, since GetResponse
                    // throws for a missing one.
                    if (File.Exists(Uri.UnescapeDataString(resource.LocalPath)))
                    {
                        response = (FileWebResponse)request.GetResponse();
                        Stream responseStream = response.GetResponseStream();
                        MemoryStream buffer = new MemoryStream();
                        Byte[] responseStreamBuffer = new Byte[0x1000];
                        // Copies the stream into memory in 4096-byte chunks until Read returns 0,
                        // so the length need not be known in advance.
                        for (int read = responseStream.Read(responseStreamBuffer, 0, 0x1000); read > 0; read = responseStream.Read(responseStreamBuffer, 0, 0x1000))
                        {
                            buffer.Write(responseStreamBuffer, 0, read);
                        }
                        Byte[] rawContent = buffer.ToArray();
                        // The mark is checked only when there are at least three bytes. For
                        // example, 10 bytes starting EF BB BF become 7, and the reported size is
                        // then 7.
                        if (rawContent.Length >= 3 && rawContent[0] == 0xEF && rawContent[1] == 0xBB && rawContent[2] == 0xBF && RemoveUtf8Bom)
                        {
                            Byte[] shavedContent = new Byte[rawContent.Length - 3];
                            Array.Copy(rawContent, 3, shavedContent, 0, shavedContent.Length);
                            rawContent = shavedContent;
                        }

                        // Content is always decoded as UTF-8; if the mark was kept, the string
                        // begins with U+FEFF.
                        Encoding encoding = new UTF8Encoding();
                        String content = encoding.GetString(rawContent);

                        response.Close();

                        return new HttpResource(resource, DateTime.Now, rawContent.Length, content, rawContent);
                    }
                    else
                    {
                        return new HttpResource(resource, DateTime.MinValue, -1, String.Empty, new Byte[0]);
                    }
                }
                finally
                {
                    if (response != null)
                    {
                        response.Close();
                    }
                }
            }
            else
            {
                // Deal with remote resources.
                HttpWebResponse response = GetResponse(request);
                try
                {
                    if (response.StatusCode >= HttpStatusCode.BadRequest)
                    {
                        return new HttpResource(resource, DateTime.MinValue, -1, String.Empty, new Byte[0]);
                    }

                    Stream responseStream = response.GetResponseStream();

                    MemoryStream buffer = new MemoryStream();
                    Byte[] responseStreamBuffer = new Byte[0x1000];
                    for (int read = responseStream.Read(responseStreamBuffer, 0, 0x1000); read > 0; read = responseStream.Read(responseStreamBuffer, 0, 0x1000))
                    {
                        buffer.Write(responseStreamBuffer, 0, read);
                    }
                    Byte[] rawContent = buffer.ToArray();
                    if (rawContent.Length >= 3 && rawContent[0] == 0xEF && rawContent[1] == 0xBB && rawContent[2] == 0xBF && RemoveUtf8Bom)
                    {
                        Byte[] shavedContent = new Byte[rawContent.Length - 3];
                        Array.Copy(rawContent, 3, shavedContent, 0, shavedContent.Length);
                        rawContent = shavedContent;
                    }

                    Encoding encoding = new UTF8Encoding();
                    String content = encoding.GetString(rawContent);

                    response.Close();

                    // The size stored here is the Content-Length header, not the byte count, so it
                    // matches what GetHttpResourceStatus compares it with later. It includes any
                    // stripped mark, and is -1 when the server sent no length.
                    return new HttpResource(resource, response.LastModified, response.ContentLength, content, rawContent);
                }
                finally
                {
                    if (response != null)
                    {
                        response.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The server's answer, also when its status is an error (4xx, 5xx): GetResponse throws for
        /// those, and the callers read the status themselves. Other failures still throw.
        /// </summary>
        private static HttpWebResponse GetResponse(WebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // A ProtocolError without an attached response is rethrown as well, so this method
                // never returns null.
                if (ex.Status != WebExceptionStatus.ProtocolError || ex.Response == null)
                {
                    throw;
                }
                return (HttpWebResponse)ex.Response;
            }
        }
    }
}
