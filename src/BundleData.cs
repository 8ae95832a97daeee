using System.Collections.Generic;

/// <summary>
/// Build description of one asset bundle. Bundles link into a tree by name through parent and
/// children.
/// </summary>
public class BundleData
{
    public string name = string.Empty;            //name of the bundle

    public List<string> includs = new List<string>(); //all the great-grandchildren in asset paths (just for debugging)

    public List<string> dependAssets = new List<string>();//all the dependencies

    public List<string> includeGUIDs = new List<string>();  //All the great-grandchildren's GUIDs (actually this is for debugging)

    public List<string> dependGUIDs = new List<string>();   //All the dependencies' GUIDs

    public string parent = string.Empty;  //parent is depended by children

    public List<string> children = new List<string>(); //all the children

    public bool sceneBundle = false;

    public int priority = 0; //priority help to decide which bundle should put which asset in
}
