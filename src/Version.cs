/// <summary>
/// Dotted version of the form major.minor.build; any parts that are missing default to 1.0.1.
/// </summary>
public class Version
{
    public Version(int _major, int _minor, int _build)
    {
        Major = _major;
        Minor = _minor;
        Build = _build;
    }
    public Version(string _version)
    {
        // Parts past the third are ignored, and a part that is not numeric makes int.Parse throw.
        string[] split = _version.Split(new char[] { '.' });
        Major = 1;
        Minor = 0;
        Build = 1;

        if (split.Length == 1)
        {
            Major = int.Parse(split[0]);
        }
        else if (split.Length == 2)
        {
            Major = int.Parse(split[0]);
            Minor = int.Parse(split[1]);
        }
        else if (split.Length > 2)
        {
            Major = int.Parse(split[0]);
            Minor = int.Parse(split[1]);
            Build = int.Parse(split[2]);
        }
    }

    public int Major { get; set; }
    public int Minor { get; set; }
    public int Build { get; set; }

    public override string ToString()
    {
        // The build number is padded to five digits: 1.8.10564 and 1.8.00042.
        return Major + "." + Minor + "." + Build.ToString("D5");
    }
}
