using System;
using UnityEngine;

/// <summary>
/// Settings for building, versioning, caching and downloading asset bundles, held as plain public
/// fields.
/// </summary>
public class BMConfiger
{
    // BuildAssetBundles
    public string buildOutputPath = string.Empty;   // The folder where output when build asset bundle, "$StreamingAssets$" can be used here. "$StreamingAssets$" is same with "Application.streamingAssetsPath"  
    public string bundleSuffix = "assetBundle";     // Just name extension, you can make it whatever you want.
    public bool deterministicBundle = false;        // Don't change this, reconsider this will be removed since if AssetDatabase is disabled this will not work. 

    // Bundle Compress
    public bool compress = true;                    // Whether a build should use compression or not.By default this is set to true.

    // Bundle Version, CRC
    public int bmVersion = 0;                       // Don't change this. This is use for program to determine if user change some parameter that should out rebuild all bundle. Change this will cause ALL bundle rebuild

    public bool useCRC = false;                     // Enable CRC to ensure your bundle integrity.
                                                    // Enabling CRC checks will slightly increase load times.

    // Bundle Cache
    public bool useCache = true;                    // Enable cache

    // Download thread
    public int downloadThreadsCount = 1;            // How many threads can download bundle at the same time, we suggest not setting this more then you CPU's cores
    public int downloadRetryTime = 2;               // How many times we want to keep retry if user's internet failed when we download a bundle
}
