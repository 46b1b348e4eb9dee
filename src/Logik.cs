using System;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace SMTPTool
 {
  class Logik
   {
    int Port;
    string DomainName;
    NetworkStream NStream;    
    public TcpClient TClient;
    public Form1 OurForm;

    public Logik(int PortToAssign, string DomainNameToAssign, Form1 OForm)
     {
      OurForm = OForm;
      Port = PortToAssign;
      DomainName = DomainNameToAssign;            
      // Connects at construction, so an unreachable host throws out of the constructor.
      TClient = new TcpClient(DomainName, Port);      
      NStream = TClient.GetStream();     
     } // Konstructor ende
    
        
    public string Verbinden()
     {
      string ReceivedServerAnswer = GeneralKommunikation();
      return ReceivedServerAnswer;
     } // Verbinden ende


    public void Trennen()
     {
      NStream.Close();
      TClient.Close();
     } // Trennen ende

    public void CloseNStream()
     {
      NStream.Close();
     }


    public string KommandoSenden(string Kommando)
     {
      // A line feed is added only when missing, then every line is made to end in CR LF, as SMTP
      // needs.
      if(!Kommando.EndsWith("\n"))
       {        
        Kommando = Kommando + "\n";
       } // if ende
      Kommando = Kommando.Replace("\r\n", "\n").Replace("\n", "\r\n");
      ASCIIEncoding MyEncoder = new System.Text.ASCIIEncoding();
      byte[] KommandoSendeByte = MyEncoder.GetBytes(Kommando);      

      try
       {
        NStream.Write(KommandoSendeByte, 0, KommandoSendeByte.Length);
       } // try ende
      catch (Exception)
       {
        // A failed write only sets a flag on the form, and the method still goes on to read a
        // reply.
        OurForm.KonnteKommandoNichtSenden = true;        
       } // catch ende

      string ReceivedServerAnswer = GeneralKommunikation();      
      return ReceivedServerAnswer;
     } // KommandoSenden ende


    private string GeneralKommunikation()
     {
      string ReceivedServerAnswer = String.Empty;  

      if (NStream.CanRead == true)
       {
        // Reads ten bytes at a time until no more data is waiting and the last line is a complete
        // final reply line ("250 ...", not "250-..."), or the server closes. Read blocks if the
        // server sends nothing.
        byte[] ByteHolder = new byte[10];
        string ReceivedServerAnswerBeforeSt = String.Empty;
        int NumberOfBytesRead = 0;

        // die Daten aus dem Stream empfangen
        do
         {
          NumberOfBytesRead = NStream.Read(ByteHolder, 0, ByteHolder.Length);
          ReceivedServerAnswerBeforeSt+= Encoding.ASCII.GetString(ByteHolder, 0, NumberOfBytesRead);         
         }while(NStream.DataAvailable == true || (NumberOfBytesRead > 0 && !Regex.IsMatch(ReceivedServerAnswerBeforeSt, "(^|\n)\\d{3}([^-\n][^\n]*)?\n$")));       
        ReceivedServerAnswer = ReceivedServerAnswerBeforeSt;
       } // if ende
      else
       {
        if(OurForm.EnglishActive)
         {
          ReceivedServerAnswer = "Failure";
         } // if ende
        else
         {
          ReceivedServerAnswer = "Fehler";
         } // if-else ende
       } // if-else ende
      
      // Decoding is applied to every reply, including the local failure text, whenever the form
      // option is on.
      if(OurForm.Decode334 == true)
       {
        ReceivedServerAnswer = Base64DecodeEncode.Decode334(ReceivedServerAnswer, OurForm.EnglishActive);
       } // if ende

      return ReceivedServerAnswer;
     } // GeneralKommunikation ende
   } // class ende
 } // namespace ende
