/*
 * Compile-time build constants: version strings and numbers, build time fields, release and
 * licensing flags, a per-major-version registry path, and license GUIDs for this and earlier
 * versions.
 */
using Rhino.Runtime;
using System;

static class RhinoBuildConstants
{
  public const string VERSION_STRING = "8.26.25349.19001";
  public const string MAJOR_MINOR_VERSION_STRING = "8.26";
  public const string MAJOR_VERSION_STRING = "8";
  public const int MAJOR_VERSION = 8;
  public const int MINOR_VERSION = 26;
  public const int YEAR = 2025;
  public const int MONTH = 12;
  public const int DAY_OF_MONTH = 15;
  public const int HOUR = 19;
  public const int MINUTE = 0;
  public const bool PRE_RELEASE = false;
  public const bool USE_COMMERCIAL_LICENSE = true;
  public const string GoogleAnalyticsRhinoTrackingID = "GOOGLE_ANALYTICS_TRACKING_ID";
  /// <summary>
  /// Built from MAJOR_VERSION, so the key ends in "8.0".
  /// </summary>
  public static string RegistryRoot
  {
    get
    {
      return string.Format(@"Software\TelteRa\Rhinoceros\{0}.0", MAJOR_VERSION);
    }
  }

  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");

  // v8 commercial
  public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");

  // v6 master WIP branch license GUID.
  public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

  /// <summary>
  /// Static initializers run in textual order, so these aliases must stay below the GUIDs they
  /// copy, or they would read Guid.Empty.
  /// </summary>
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V8_COMMERCIAL;
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V7_COMMERCIAL;
}
