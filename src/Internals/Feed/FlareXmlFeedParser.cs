/*
 * Turns feed XML text into Channel models by walking the tree top-down, one private helper per
 * level. Required elements and attributes are read through helpers that throw FlareException when
 * they are absent. Optional attributes read as an empty string instead, and callers test that with
 * IsNullOrEmpty. Versions are parsed strictly, so one bad version string aborts the whole parse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using FlareNet.Shared;
using Channel = FlareNet.Core.Internals.Feed.Models.Channel;
using Release = FlareNet.Core.Internals.Feed.Models.Release;
using Update = FlareNet.Core.Internals.Feed.Models.Update;

namespace FlareNet.Core.Internals.Feed
{
    /// <summary>
    /// <para>
    /// Parses a feed and converts it into a list of channels, releases and updates
    /// using the following layout:
    /// </para>
    /// <code>
    /// [Channels] ----> [Channel] ----> [Release] ----> [Update]
    /// </code>
    /// <para>
    /// Each feed is composed of one or more <see cref="Channel"/> elements. A channel
    /// holds its releases and a list of deprecated release versions.
    /// </para>
    /// <para>
    /// A <see cref="Release"/> points to one, and only one, <see cref="Update"/>.
    /// </para>
    /// </summary>
    internal class FlareXmlFeedParser
    {
        private const string DefaultChannelName = "default";

        public IEnumerable<Channel> Parse(string content)
        {
            // XElement.Parse throws XmlException on malformed XML. The root's own name is not
            // checked, and only direct channel children of the root are read.
            var doc = XElement.Parse(content);
            var channels = doc.Elements("channel");
            // Select is lazy, so each enumeration of the result parses the channels again.
            return channels.Select(ParseChannel);
        }

        private static Channel ParseChannel(XElement channel)
        {
            var name = ParseChannelName(channel);
            var title = GetRequiredElementValue(channel, "title");
            var desc = GetRequiredElementValue(channel, "description");

            // A channel missing its title or description element throws before any release is
            // read.
            var parsedChannel = new Channel(name)
            {
                Title = title,
                Description = desc
            };

            // An absent or empty attribute leaves the Channel default in place. A non-empty but
            // invalid value throws.
            var minReleaseVersion = GetOptionalAttributeValue(channel, "minReleaseVersion");
            if (!string.IsNullOrEmpty(minReleaseVersion))
                parsedChannel.MinimumReleaseVersion = ParseVersion(minReleaseVersion);

            parsedChannel.Releases.AddRange(ParseReleases(channel));
            parsedChannel.DeprecatedReleases.AddRange(ParseDeprecatedReleases(channel));
            return parsedChannel;
        }

        /// <summary>
        /// An absent or whitespace-only name becomes "default", so several unnamed channels end up
        /// sharing that name.
        /// </summary>
        private static string ParseChannelName(XElement channel)
        {
            var name = GetOptionalAttributeValue(channel, "name");
            if (string.IsNullOrWhiteSpace(name))
                return DefaultChannelName;

            return name;
        }

        private static IEnumerable<System.Version> ParseDeprecatedReleases(XElement channel)
        {
            // The deprecatedReleases element is optional. Each version child's text must parse as
            // a Version, for example "1.4.2".
            var deprecatedReleasesElement = channel.Element("deprecatedReleases");
            if (deprecatedReleasesElement != null)
            {
                var versions = deprecatedReleasesElement.Elements("version");
                return versions.Select(i => ParseVersion(i.Value));
            }

            return new System.Version[0];
        }

        private static IEnumerable<Release> ParseReleases(XElement channel)
        {
            // The releases element is required, so a channel without it throws FlareException.
            var releasesElement = GetRequiredChildElement(channel, "releases");
            if (releasesElement != null)
            {
                var releases = releasesElement.Elements("release");
                return releases.Select(release =>
                {
                    var title = GetRequiredElementValue(release, "title");
                    var description = GetRequiredElementValue(release, "description");
                    var version = ParseVersion(GetRequiredElementValue(release, "version"));
                    // XElement.Element returns only the first update child, so any further update
                    // elements in the release are ignored.
                    var update = ParseUpdate(GetRequiredChildElement(release, "update"));

                    var r = new Release(version, update)
                    {
                        Title = title,
                        Description = description
                    };

                    // The attribute is spelled minOSVersion. When it is absent, MinimumOsVersion
                    // keeps its default of 0.0.
                    var minOsVersion = GetOptionalAttributeValue(release, "minOSVersion");
                    if(!string.IsNullOrEmpty(minOsVersion))
                        r.MinimumOsVersion = ParseVersion(minOsVersion);

                    return r;
                });
            }

            return new Release[0];
        }

        private static Models.Update ParseUpdate(XElement update)
        {
            // new Uri(string) throws UriFormatException for a relative or malformed url value.
            var url = GetRequiredAttributeValue(update, "url");
            var length = GetOptionalAttributeValue(update, "length");
            var hash = GetOptionalAttributeValue(update, "hash");
            // A missing arguments attribute becomes an empty string, not null.
            var arguments = GetOptionalAttributeValue(update, "arguments");

            return new Models.Update(new System.Uri(url), ParseReliabilityOptions(length, hash))
            {
                Arguments = arguments
            };
        }

        private static Models.ReliabilityOptions ParseReliabilityOptions(string length, string hash)
        {
            if (string.IsNullOrEmpty(length) && string.IsNullOrEmpty(hash))
            {
                return new Models.ReliabilityOptions();
            }

            var options = new Models.ReliabilityOptions();
            if (!string.IsNullOrEmpty(length))
            {
                // int.Parse throws FormatException or OverflowException here, not FlareException.
                // Values above 2147483647 overflow.
                options.Length = int.Parse(length);
            }

            // Hash is copied even when empty. For example, length="1024" with no hash gives Length
            // 1024 and Hash "". With neither attribute, the earlier branch gives Length 0 and Hash
            // null.
            options.Hash = hash;
            return options;
        }

        private static System.Version ParseVersion(string versionString)
        {
            System.Version version;
            // TryParse is used so that bad input is reported as a FlareException that includes the
            // offending text.
            if (!System.Version.TryParse(versionString, out version))
            {
                throw new FlareException("Invalid version format: " + versionString + ".");
            }
            return version;
        }

        /// <summary>
        /// Returns string.Empty rather than null, so absent and empty attributes look the same to
        /// callers.
        /// </summary>
        private static string GetOptionalAttributeValue(XElement element, string name)
        {
            var attr = element.Attribute(name);
            return attr == null
                ? string.Empty
                : attr.Value;
        }

        private static string GetRequiredAttributeValue(XElement element, string name)
        {
            var attr = element.Attribute(name);
            if (attr == null)
            {
                throw new FlareException($"Attribute named {name} is required on element {element.Name}.");
            }
            return attr.Value;
        }

        private static XElement GetRequiredChildElement(XElement element, string childName)
        {
            var child = element.Element(childName);
            if (child == null)
            {
                throw new FlareException($"Element named {childName} not found inside element {element.Name}.");
            }
            return child;
        }

        /// <summary>
        /// Value joins all descendant text, so an empty element yields "" and still passes.
        /// </summary>
        private static string GetRequiredElementValue(XElement element, string name)
        {
            var child = GetRequiredChildElement(element, name);
            return child.Value;
        }
    }
}
