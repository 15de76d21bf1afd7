namespace dorsalin.util
{
/// <summary>
/// A "release.major.minor" version; missing or non-numeric parts read as 0.
/// </summary>
public class Version
{
	public int release;
	public int major;
	public int minor;

	public Version(string v)
	{
		string[] parts = (v == null ? "" : v).Split('.');
		release = part(parts, 0);
		major = part(parts, 1);
		minor = part(parts, 2);
	}

	private static int part(string[] parts, int idx)
	{
		int n = 0;
		if (idx < parts.Length)
			System.Int32.TryParse(parts[idx].Trim(), out n);
		return n;
	}

	public override string ToString()
	{
		return release + "." + major + "." + minor;
	}
}
}
