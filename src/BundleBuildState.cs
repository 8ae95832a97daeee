using UnityEngine;

/// <summary>
/// Record of one bundle's last build, compared against later builds. The -1 and null defaults mean
/// nothing has been recorded yet.
/// </summary>
public class BundleBuildState
{
    public string bundleName = string.Empty;    //name of the bundle
    public int version = -1;                    //Last built bundle version
    public uint crc = 0;                        //Last built CRC
    public string[] lastBuildDependencies = null; //Last built dependency
    public long size = -1;                      //Bundle file size
    public long changeTime = -1;                //Bundle change time
}
