/*
 * Builds an SMTP testing window with a top bar of host and port fields, buttons and two
 * checkboxes, above a command box and a read-only log. The button handlers call Verbinden, Senden,
 * the Base64 helpers and the macro methods. These share one Logik instance in OurLogik and write
 * every result and message to the log through Ausgabe. Commands sent by hand are recorded in
 * Macro, which can be saved to a file and replayed later over the current connection.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace SMTPTool
 {
  /// <summary>
  /// The main window, laid out by hand. The click handlers only call the methods below.
  /// </summary>
  class Form1 : Form
   {
    public bool EnglishActive = true;
    public bool Decode334;
    /// <summary>
    /// When this is true, Schicken writes "Could not send" and then clears it, so each failed send
    /// is reported once; Form1 itself never sets it to true.
    /// </summary>
    public bool KonnteKommandoNichtSenden;
    internal TextBox AusgabeBox = new TextBox();
    TextBox KommandoBox = new TextBox();
    FlowLayoutPanel Leiste = new FlowLayoutPanel();
    /// <summary>
    /// Stays null until a Logik is constructed; Verbunden treats any non-null value as connected,
    /// and Trennen leaves it set.
    /// </summary>
    Logik OurLogik;
    /// <summary>
    /// Collects every command passed to Senden for the life of the window, across connections;
    /// replayed macro commands go through Schicken and are not added again.
    /// </summary>
    MacroSaveStructure Macro = new MacroSaveStructure();

    public Form1()
     {
      Text = "SMTPTool";
      Width = 640;
      Height = 460;
      AusgabeBox.Multiline = AusgabeBox.ReadOnly = KommandoBox.Multiline = true;
      AusgabeBox.ScrollBars = ScrollBars.Vertical;
      AusgabeBox.Dock = DockStyle.Fill;
      KommandoBox.Dock = Leiste.Dock = DockStyle.Top;
      KommandoBox.Height = Leiste.Height = 62;
      // Docking lays out the collection from last to first, so Leiste takes the top edge,
      // KommandoBox sits beneath it, and AusgabeBox, added first, fills what remains.
      Controls.AddRange(new Control[] { AusgabeBox, KommandoBox, Leiste });
      TextBox HostBox = Neu(new TextBox(), "localhost", 150);
      TextBox PortBox = Neu(new TextBox(), "25", 50);
      // The delegates capture HostBox and PortBox and read their text at click time, not at
      // construction.
      Knopf("Connect", delegate { Verbinden(HostBox.Text, PortBox.Text); });
      Knopf("Disconnect", delegate { Trennen(); });
      // AcceptsReturn stays false, so Enter in the multiline command box triggers Send, which
      // clears the box and returns focus for the next command.
      AcceptButton = Knopf("Send", delegate { Senden(KommandoBox.Text); KommandoBox.Clear(); KommandoBox.Focus(); });
      Knopf("Base64 encode", delegate { KommandoBox.Text = Base64DecodeEncode.Encode(KommandoBox.Text, EnglishActive); });
      Knopf("Base64 decode", delegate { KommandoBox.Text = Base64DecodeEncode.Decode(KommandoBox.Text, EnglishActive); });
      Knopf("Save macro", delegate { SaveFileDialog Dialog = new SaveFileDialog(); if(Dialog.ShowDialog() == DialogResult.OK) MacroSpeichern(Dialog.FileName); });
      Knopf("Run macro", delegate { OpenFileDialog Dialog = new OpenFileDialog(); if(Dialog.ShowDialog() == DialogResult.OK) MacroAusfuehren(Dialog.FileName); });
      CheckBox EnglishBox = Neu(new CheckBox(), "English", 70);
      EnglishBox.Checked = true;
      EnglishBox.CheckedChanged += delegate { EnglishActive = EnglishBox.Checked; };
      CheckBox DecodeBox = Neu(new CheckBox(), "Decode 334", 95);
      DecodeBox.CheckedChanged += delegate { Decode334 = DecodeBox.Checked; };
      // Only closes the stream of a Logik that was created; closing before any connect does
      // nothing.
      FormClosed += delegate { if(OurLogik != null) OurLogik.CloseNStream(); };
     } // Konstruktor ende


    /// <summary>
    /// Adds each control to Leiste in call order, which fixes its left-to-right place in the bar,
    /// and returns it with its own type so callers keep TextBox or CheckBox members.
    /// </summary>
    T Neu<T>(T Element, string Beschriftung, int Breite) where T : Control
     {
      Element.Text = Beschriftung;
      Element.Width = Breite;
      Leiste.Controls.Add(Element);
      return Element;
     } // Neu ende

    Button Knopf(string Beschriftung, EventHandler Klick)
     {
      Button Element = Neu(new Button(), Beschriftung, 95);
      Element.Click += Klick;
      return Element;
     } // Knopf ende

    string Sprache(string English, string Deutsch)
     {
      return EnglishActive ? English : Deutsch;
     } // Sprache ende

    void Ausgabe(string Zeile)
     {
      // TrimEnd drops a reply's trailing line break, so each entry ends with exactly one newline,
      // e.g. "250 b\r\n" becomes "250 b" plus Environment.NewLine.
      AusgabeBox.AppendText(Zeile.TrimEnd() + Environment.NewLine);
     } // Ausgabe ende

    bool Verbunden()
     {
      if(OurLogik == null)
       {
        Ausgabe(Sprache("Not connected", "Nicht verbunden"));
       } // if ende
      return OurLogik != null;
     } // Verbunden ende


    public void Verbinden(string Host, string Port)
     {
      try
       {
        // A non-numeric port makes int.Parse throw before OurLogik is reassigned, so the earlier
        // value stays; if Verbinden on the new Logik throws, that instance is already stored.
        OurLogik = new Logik(int.Parse(Port), Host, this);
        Ausgabe(OurLogik.Verbinden());
       }
      catch (Exception)
       {
        Ausgabe(Sprache("Connection failure", "Verbindungsfehler"));
       } // try-catch ende
     } // Verbinden ende

    public void Trennen()
     {
      if(Verbunden())
       {
        OurLogik.Trennen();
       } // if ende
     } // Trennen ende

    public void Senden(string Kommando)
     {
      if(Verbunden())
       {
        // Recorded before sending, so a command whose send fails is still kept in the macro.
        Macro.CommandArrayList.Add(Kommando);
        Schicken(Kommando);
       } // if ende
     } // Senden ende

    void Schicken(string Kommando)
     {
      Ausgabe("> " + Kommando);
      Ausgabe(OurLogik.KommandoSenden(Kommando));
      if(KonnteKommandoNichtSenden)
       {
        Ausgabe(Sprache("Could not send", "Konnte nicht senden"));
        KonnteKommandoNichtSenden = false;
       } // if ende
     } // Schicken ende

    public void MacroSpeichern(string Pfad)
     {
      // File.Create overwrites an existing file, and the whole recorded list is written, including
      // commands from earlier connections.
      using(FileStream Datei = File.Create(Pfad))
       {
        new BinaryFormatter().Serialize(Datei, Macro);
       } // using ende
     } // MacroSpeichern ende

    public void MacroAusfuehren(string Pfad)
     {
      if(Verbunden())
       {
        try
         {
          MacroSaveStructure Gelesen;
          // The whole file is read before anything is sent, so a file that cannot be read sends no
          // commands.
          using(FileStream Datei = File.OpenRead(Pfad))
           {
            Gelesen = (MacroSaveStructure)new BinaryFormatter().Deserialize(Datei);
           } // using ende
          foreach(string Kommando in Gelesen.CommandArrayList)
           {
            Schicken(Kommando);
           } // foreach ende
         }
        catch (Exception)
         {
          // Any exception, including one thrown while sending, gives this message; commands sent
          // before it stay sent.
          Ausgabe(Sprache("Not a macro file", "Keine Makrodatei"));
         } // try-catch ende
       } // if ende
     } // MacroAusfuehren ende
   } // Class ende
 } // Namespace ende
