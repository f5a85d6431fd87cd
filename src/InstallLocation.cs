/*
 * Holds a name, download URL, rank and an install path. Each is validated in the constructor and
 * then only read through the getters. The path is built by placing the given folder under the
 * machine-wide application data directory.
 */
using System;
using System.IO;
using ComponentOwl.Core.Services.Update;

internal sealed class InstallLocation
{
    private string name;
    private string downloadUrl;
    private int rank;
    private string installPath;
    public string Name
    {
        get { return name; }
    }
    public string DownloadUrl
    {
        get { return downloadUrl; }
    }
    public int Rank
    {
        get { return rank; }
    }
    public string InstallPath
    {
        get { return installPath; }
    }
    public InstallLocation(string name, string downloadUrl, int rank, string folder)
    {
        global::Guard.IsTrue(License.IsValidProductCode(name), Strings.a(0xA75A));
        global::Guard.NotNullOrEmpty(downloadUrl, Strings.a(0x9267));
        global::Guard.IsTrue(License.IsValidSeatCount(rank), Strings.a(0x9002));
        global::Guard.NotNullOrEmpty(folder, Strings.a(0x921A));
        this.name = name;
        this.downloadUrl = downloadUrl;
        this.rank = rank;
        // The folder is appended to the CommonApplicationData path with the platform separator, so
        // a folder of App yields that directory followed by \App on Windows.
        string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + folder;
        // installPath is assigned only after the combined path, not the bare folder, has been
        // through the writability check.
        global::Guard.IsWritablePath(path, Strings.a(0xA774));
        installPath = path;
    }
}
