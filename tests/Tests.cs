/*
 * xUnit tests that drive Form1 against a scripted server on a loopback TcpListener. Server runs on
 * a background task, answers each command with the next scripted reply and returns every command
 * it received. The tests compare that text and the log in AusgabeBox with the expected exchange.
 * xUnit creates a new instance per test, so each test gets its own listener and window.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SMTPTool;
using Xunit;

public class Tests
 {
  /// <summary>
  /// Port 0 lets the system pick a free port, which Verbinden reads from LocalEndpoint once Start
  /// has run.
  /// </summary>
  TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
  Form1 Fenster = new Form1();

  // Sends the greeting, then reads one command before each further reply, the parts of a reply
  // split at "|" with a pause between; returns what came in.
  Task<string> Server(params string[] Antworten)
   {
    Listener.Start();
    return Task.Run(() =>
     {
      using(TcpClient Client = Listener.AcceptTcpClient())
       {
        NetworkStream Stream = Client.GetStream();
        string Empfangen = "";
        byte[] Puffer = new byte[1000];
        for(int i = 0; i < Antworten.Length; i++)
         {
          int Gelesen = 1;
          string Kommando = "";
          // The check i > 0 sends the greeting unprompted; reading stops at a line feed or when
          // Read returns 0 on a closed connection.
          while(i > 0 && Gelesen > 0 && !Kommando.EndsWith("\n"))
           {
            Gelesen = Stream.Read(Puffer, 0, Puffer.Length);
            Kommando += Encoding.ASCII.GetString(Puffer, 0, Gelesen);
           } // while ende
          Empfangen += Kommando;
          foreach(string Teil in (Antworten[i] + "\r\n").Split('|'))
           {
            // For ASCII text, Teil.Length equals the byte count written.
            Stream.Write(Encoding.ASCII.GetBytes(Teil), 0, Teil.Length);
            // The pause sends a reply split by "|" as separate segments, so the test can check
            // that the client joins a multi-line reply.
            Thread.Sleep(Antworten[i].Contains("|") ? 200 : 0);
           } // foreach ende
         } // for ende
        // Returns after the last reply; the using block then closes the connection, so later sends
        // fail.
        return Empfangen;
       } // using ende
     });
   } // Server ende

  void Verbinden()
   {
    // Must follow Server, because the port exists only after Listener.Start.
    Fenster.Verbinden("127.0.0.1", ((IPEndPoint)Listener.LocalEndpoint).Port.ToString());
   } // Verbinden ende


  [Fact]
  public void SessionSendsCrLfLinesReadsWholeRepliesAndReportsFailedSend()
   {
    // Three replies: the greeting, a two-part multi-line reply to EHLO, and a 334 reply to the
    // second command.
    Task<string> Gespraech = Server("220 hi", "250-a\r\n|250 b", "334 VXNlcm5hbWU6");
    Fenster.Decode334 = true;
    Verbinden();
    Fenster.Senden("EHLO x");
    Fenster.Senden("a\nb");
    // The "\n" inside the second command arrives as two CRLF-terminated lines.
    Assert.Equal("EHLO x\r\na\r\nb\r\n", Gespraech.Result);
    Assert.Contains("250-a\r\n250 b", Fenster.AusgabeBox.Text);
    Fenster.Trennen();
    Fenster.Senden("NOOP");
    Assert.Contains("220 hi", Fenster.AusgabeBox.Text);
    Assert.Contains("334 VXNlcm5hbWU6\r\n (Username:)", Fenster.AusgabeBox.Text);
    // Server has finished and closed the connection, but OurLogik is still set, so NOOP is sent
    // and fails instead of printing "Not connected".
    Assert.EndsWith("Could not send" + Environment.NewLine, Fenster.AusgabeBox.Text);
   } // SessionSendsCrLfLinesReadsWholeRepliesAndReportsFailedSend ende

  [Fact]
  public void FailedConnectLeavesProgramNotConnected()
   {
    Fenster.Verbinden("127.0.0.1", "x");
    Fenster.EnglishActive = false;
    Fenster.Senden("NOOP");
    // Exactly two lines: the parse failure in English, then "Nicht verbunden" after switching
    // language, because OurLogik stayed null.
    Assert.Equal("Connection failure" + Environment.NewLine + "Nicht verbunden" + Environment.NewLine, Fenster.AusgabeBox.Text);
   } // FailedConnectLeavesProgramNotConnected ende

  [Fact]
  public void Base64RoundTripsUtf8AndReportsFailureInBothLanguages()
   {
    Assert.Equal("SsO8cmdlbg==", Base64DecodeEncode.Encode("J\u00fcrgen", true));
    Assert.Equal("J\u00fcrgen", Base64DecodeEncode.Decode("SsO8cmdlbg==", true));
    Assert.Equal("Base64 decode failure", Base64DecodeEncode.Decode("!", true));
    Assert.Equal("Base64 decode Fehler", Base64DecodeEncode.Decode("!", false));
   } // Base64RoundTripsUtf8AndReportsFailureInBothLanguages ende

  [Fact]
  public void Decode334OnlyDecodesChallenges()
   {
    Assert.Equal("334 VXNlcm5hbWU6 (Username:)", Base64DecodeEncode.Decode334("334 VXNlcm5hbWU6", true));
    // The reply code decides, not the substring: "3341A" inside a 250 reply stays unchanged.
    Assert.Equal("250 Ok: queued as 3341A", Base64DecodeEncode.Decode334("250 Ok: queued as 3341A", true));
   } // Decode334OnlyDecodesChallenges ende

  [Fact]
  public void SavedMacroRunsItsCommandsInOrder()
   {
    string Pfad = Path.GetTempFileName();
    Task<string> Gespraech = Server("220 hi", "250 a", "250 b");
    Verbinden();
    Fenster.Senden("EHLO a");
    Fenster.Senden("NOOP");
    Fenster.MacroSpeichern(Pfad);
    // Waits for the first scripted exchange to finish before Server is reused for the second
    // connection.
    Gespraech.Wait();
    Gespraech = Server("220 hi", "250 a", "250 b");
    Verbinden();
    Fenster.MacroAusfuehren(Pfad);
    Assert.Equal("EHLO a\r\nNOOP\r\n", Gespraech.Result);
    File.WriteAllText(Pfad, "kein Makro");
    // The file no longer deserializes, so nothing is sent and the error ends the log.
    Fenster.MacroAusfuehren(Pfad);
    Assert.EndsWith("Not a macro file" + Environment.NewLine, Fenster.AusgabeBox.Text);
   } // SavedMacroRunsItsCommandsInOrder ende
 } // Class ende
