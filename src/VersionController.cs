using UnityEngine;

public class VersionController 
{
    // external defines if it is on the website
    // local defines if it is the local version

    /// Returns true if the external major version is greater then the local
    public static bool MajorUpdate(Version external)
    {
        if (VersionContainer.LocalVersion.Major < external.Major)
        {
            return true;
        }

        return false;
    }

    /// Returns true if the external minor version is greater then the local
    public static bool MinorUpdate(Version external)
    {
        if (VersionContainer.LocalVersion.Major < external.Major)
        {
            return true;
        }

        if (VersionContainer.LocalVersion.Major == external.Major && VersionContainer.LocalVersion.Minor < external.Minor)
        {
            return true;
        }

        return false;
    }

    /// Returns true if the external build version is greater then the local
    private static bool BuildUpdate(Version external)
    {
        if (VersionContainer.LocalVersion.Major < external.Major)
        {
            return true;
        }

        if (VersionContainer.LocalVersion.Major == external.Major && VersionContainer.LocalVersion.Minor < external.Minor)
        {
            return true;
        }

        if (VersionContainer.LocalVersion.Major == external.Major && VersionContainer.LocalVersion.Minor == external.Minor && VersionContainer.LocalVersion.Build < external.Build)
        {
            return true;
        }

        return false;
    }

    /// Returns true if every part of the local version is the same as the external version
    private static bool CompareVersion(Version external)
    {
        if (VersionContainer.LocalVersion.Major != external.Major)
        {
            return false;
        }

        if (VersionContainer.LocalVersion.Minor != external.Minor)
        {
            return false;
        }

        if (VersionContainer.LocalVersion.Build != external.Build)
        {
            return false;
        }

        return true;
    }

    /// Increases the local build version with 1
    public static Version IncreaseBuild()
    {
        VersionContainer.LocalVersion.Build++;
        return VersionContainer.LocalVersion;
    }
}
