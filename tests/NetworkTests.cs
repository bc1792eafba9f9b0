/*
 * Runs echo, store, find and move requests through DicomSCU against an external dcmqrscp process
 * started by a shared fixture. QueryRetrieveServer writes a configuration naming the server's
 * port, a storage folder, and this side's title with its retrieve port. It then starts the server,
 * polls it with echo until it answers, and saves two images for different patients and studies.
 * xUnit creates the fixture once for the class, and Store() sends those images only until one
 * attempt succeeds, so they are stored once whichever test runs first. Failed requests are checked
 * through Dicom.GetStatusText.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using libdcmd;
using Xunit;

/// <summary>
/// Debian's dcmqrscp on 127.0.0.1 and a free port, configured to know this test's AE (TESTSCU)
/// at 127.0.0.1 and its retrieve port; the two stored images are sent once.
/// </summary>
public class QueryRetrieveServer : IDisposable
{
    public const string StudyOne = "1.2.826.0.1.3680043.2.1143.1", StudyTwo = "1.2.826.0.1.3680043.2.1143.2";
    /// <summary>
    /// Both ports come from FreePort at construction: one for the server, and one for the listener
    /// that a move sends images back to.
    /// </summary>
    public readonly int Port = FreePort(), RetrievePort = FreePort();
    public readonly string Folder = TestFiles.NewFolder();
    public readonly string[] Files;
    readonly Process m_server;
    bool m_stored;

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Port 0 lets the system pick an unused port, which is read back and released for the
        // caller to bind.
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public QueryRetrieveServer()
    {
        string storage = Path.Combine(Folder, "QRSCP"), config = Path.Combine(Folder, "dcmqrscp.cfg");
        Directory.CreateDirectory(storage);
        File.WriteAllText(config, "NetworkTCPPort = " + Port + "\nMaxPDUSize = 16384\nMaxAssociations = 16\n"
            + "HostTable BEGIN\ntestscu = (TESTSCU, 127.0.0.1, " + RetrievePort + ")\nHostTable END\n"
            + "VendorTable BEGIN\nVendorTable END\n"
            + "AETable BEGIN\nQRSCP " + storage + " RW (10, 64mb) ANY\nAETable END\n");
        m_server = Process.Start(new ProcessStartInfo("dcmqrscp", "-c \"" + config + "\" " + Port)
            { RedirectStandardOutput = true, RedirectStandardError = true });
        // Both streams are drained with empty handlers so the server does not stall on a full
        // output pipe.
        m_server.OutputDataReceived += (s, e) => { };
        m_server.ErrorDataReceived += (s, e) => { };
        m_server.BeginOutputReadLine();
        m_server.BeginErrorReadLine();
        // Polls up to 100 times, 100 ms apart, about ten seconds in all. If the server never
        // answers, the constructor still completes and the tests fail on their own requests.
        for (int i = 0; i < 100 && !Echo(Port); i++)
        {
            Thread.Sleep(100);
        }
        // The two images differ in pixels, patient ID and study UID, which the find and move tests
        // rely on.
        Files = new[] {
            TestFiles.Save(TestFiles.Image("MONOCHROME2", 2, 2, 1, 8, new byte[] { 1, 2, 3, 4 }, "PID1", StudyOne)),
            TestFiles.Save(TestFiles.Image("MONOCHROME2", 2, 2, 1, 8, new byte[] { 5, 6, 7, 8 }, "PID2", StudyTwo)) };
    }

    public static bool Echo(int port, string peerTitle = "QRSCP")
    {
        dcmCEchoParam p = new dcmCEchoParam();
        p.init();
        p.opt_peer = "127.0.0.1";
        p.opt_port = port;
        p.opt_peerTitle = peerTitle;
        // peerTitle defaults to the title the configuration gives the server; any other title is
        // refused, as one test checks.
        return DicomSCU.EchoSCU(ref p, new[] { "1.2.840.10008.1.2" });
    }

    public bool Store(string[] files, IntPtr dataset)
    {
        dcmCStoreParam p = new dcmCStoreParam();
        p.init();
        p.opt_port = Port;
        p.opt_peerTitle = "QRSCP";
        // Either file paths or a native dataset pointer are sent; the dataset test passes null for
        // files.
        p.opt_dataset = dataset;
        return DicomSCU.StoreSCU(ref p, files);
    }

    public bool Store()
    {
        // The short-circuit keeps a successful store from repeating, while a failed one is tried
        // again on the next call.
        m_stored = m_stored || Store(Files, IntPtr.Zero);
        return m_stored;
    }

    public void Dispose()
    {
        // Kill(true) ends the whole process tree, and the wait makes sure it has exited before the
        // fixture is gone.
        m_server.Kill(true);
        m_server.WaitForExit();
    }
}

/// <summary>Job 13: echo, store, find and move against dcmqrscp</summary>
public class NetworkTests : IClassFixture<QueryRetrieveServer>
{
    readonly QueryRetrieveServer m_server;

    public NetworkTests(QueryRetrieveServer server)
    {
        m_server = server;
    }

    [Fact]
    public void EchoSucceeds()
    {
        Assert.True(QueryRetrieveServer.Echo(m_server.Port), Dicom.GetStatusText());
    }

    [Fact]
    public void RefusedOrUnreachablePeerReturnsFalseWithText()
    {
        // A fresh free port has no listener, so the connection fails, and the status text must
        // still explain why.
        Assert.False(QueryRetrieveServer.Echo(QueryRetrieveServer.FreePort()));
        Assert.False(string.IsNullOrEmpty(Dicom.GetStatusText()));
        // This is the right port with an unknown called title, so the server refuses the
        // association.
        Assert.False(QueryRetrieveServer.Echo(m_server.Port, "NOSUCHAE"));
        Assert.Contains("Rejected", Dicom.GetStatusText());

        dcmCFindParam find = new dcmCFindParam();
        find.init();
        find.opt_port = m_server.Port;
        // Asking for a secure connection to a plain server fails, and the text mentions TLS.
        find.opt_secureConnection = true;
        Assert.False(DicomSCU.FindSCU(ref find, new[] { "1.2.840.10008.1.2" }));
        Assert.Contains("TLS", Dicom.GetStatusText());
    }

    [Fact]
    public void StoreFilesAndADataset()
    {
        Assert.True(m_server.Store(), Dicom.GetStatusText());
        // The altered study UID also gives a SOP instance UID different from both fixture files,
        // so the server keeps a third file.
        DcmFileFormat file = TestFiles.Image("MONOCHROME2", 2, 2, 1, 8, new byte[] { 9, 9, 9, 9 }, "PID1", QueryRetrieveServer.StudyOne + ".9");
        Assert.True(m_server.Store(null, file.getDataset()), Dicom.GetStatusText());
        // Counts files the server wrote with the SC prefix: two from the fixture and one from the
        // dataset.
        Assert.Equal(3, Directory.GetFiles(Path.Combine(m_server.Folder, "QRSCP"), "SC*").Length);
        GC.KeepAlive(file);
    }

    List<DcmDataset> Find(string patientID)
    {
        Assert.True(m_server.Store(), Dicom.GetStatusText());
        DcmDataset keys = new DcmDataset();
        // Patient-level keys: the patient ID to match, and an empty name to be returned.
        keys.putAndInsertString(new DcmTagKey(0x0008, 0x0052), "PATIENT");
        keys.putAndInsertString(new DcmTagKey(0x0010, 0x0020), patientID);
        keys.putAndInsertString(new DcmTagKey(0x0010, 0x0010), "");
        dcmCFindParam p = new dcmCFindParam();
        p.init();
        p.opt_port = m_server.Port;
        p.opt_peerTitle = "QRSCP";
        p.opt_abstractSyntax = "1.2.840.10008.5.1.4.1.2.1.1";
        p.opt_find_key = keys;
        // Two transfer syntaxes are offered for the association.
        Assert.True(DicomSCU.FindSCU(ref p, new[] { "1.2.840.10008.1.2.1", "1.2.840.10008.1.2" }), Dicom.GetStatusText());
        var matches = new List<DcmDataset>();
        // opt_find_responses points at an array of response pointers that ends with a zero entry;
        // each entry is read at offset i × pointer size.
        for (int i = 0; Marshal.ReadIntPtr(p.opt_find_responses, i * IntPtr.Size) != IntPtr.Zero; i++)
        {
            FINDResponse response = new FINDResponse(false);
            response.SetPtr(Marshal.ReadIntPtr(p.opt_find_responses, i * IntPtr.Size));
            matches.Add(response.getDcmDataset());
        }
        GC.KeepAlive(keys);
        return matches;
    }

    [Fact]
    public void FindReturnsEachMatch()
    {
        List<DcmDataset> one = Find("PID1");
        Assert.Single(one);
        Assert.Equal("Name^PID1", one[0].findAndGetString(new DcmTagKey(0x0010, 0x0010)));

        // An empty patient ID matches both stored patients. The order of responses is not relied
        // on, so they are sorted by patient ID first.
        List<DcmDataset> all = Find("");
        all.Sort((a, b) => string.Compare(a.findAndGetString(new DcmTagKey(0x0010, 0x0020)), b.findAndGetString(new DcmTagKey(0x0010, 0x0020))));
        Assert.Equal(new[] { "PID1", "PID2" }, all.ConvertAll(d => d.findAndGetString(new DcmTagKey(0x0010, 0x0020))));
    }

    [Fact]
    public void MoveWritesTheStudyIntoTheOutputDirectory()
    {
        Assert.True(m_server.Store(), Dicom.GetStatusText());
        string output = TestFiles.NewFolder();
        DcmDataset keys = new DcmDataset();
        keys.putAndInsertString(new DcmTagKey(0x0008, 0x0052), "STUDY");
        keys.putAndInsertString(new DcmTagKey(0x0020, 0x000D), QueryRetrieveServer.StudyTwo);
        dcmCMoveParam p = new dcmCMoveParam();
        p.init();
        // TESTSCU is the title the server's host table maps to RetrievePort, so the server can
        // connect back here to deliver images.
        p.opt_ourTitle = "TESTSCU";
        p.opt_peerTitle = "QRSCP";
        p.opt_port = m_server.Port;
        p.opt_queryModel = QueryModel.QMStudyRoot;
        p.opt_retrievePort = m_server.RetrievePort;
        p.opt_outputDirectory = output;
        p.opt_query_key = keys;
        Assert.True(DicomSCU.MoveSCU(ref p), Dicom.GetStatusText());

        string[] received = Directory.GetFiles(output);
        Assert.Single(received);
        DcmFileFormat file = TestFiles.Load(received[0]);
        // Received files are named by their SOP instance UID, as the assertion checks.
        Assert.Equal(Path.GetFileName(received[0]), file.getDataset().findAndGetString(new DcmTagKey(0x0008, 0x0018)));
        Assert.Equal("PID2", file.getDataset().findAndGetString(new DcmTagKey(0x0010, 0x0020)));

        // a destination the peer doesn't know
        p.opt_moveDestination = "NOSUCHAE";
        // Reuses the same parameters with only the destination changed.
        Assert.False(DicomSCU.MoveSCU(ref p));
        Assert.Contains("MoveDestinationUnknown", Dicom.GetStatusText());
        GC.KeepAlive(keys);
        GC.KeepAlive(file);
    }
}
