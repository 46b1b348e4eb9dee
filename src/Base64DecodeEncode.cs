using System;

namespace SMTPTool
 {
  /// <summary>
  /// Failures come back as a readable message in the chosen language, never as an exception.
  /// </summary>
  class Base64DecodeEncode
   {
    public static string Encode(string StringToEncode, bool EnglishActive)
     {
      try
       {
        // UTF-8, so that non-ASCII text round-trips.
        byte [] EncDataByte = System.Text.Encoding.UTF8.GetBytes(StringToEncode);        
        return Convert.ToBase64String(EncDataByte);
       }
      catch (Exception)
       {
        if(EnglishActive == true)
         {
          return("Base64 encode failure");
         }
        else
         {
          return("Base64 encode Fehler");
         } // if-else ende                 
       } // Try-catch ende      
     } // Encode ende


    public static string Decode(string StringToDecode, bool EnglishActive)
     {
      try
       {
        byte[] DecDataByte = Convert.FromBase64String(StringToDecode);
        return System.Text.Encoding.UTF8.GetString(DecDataByte);      
       }
      catch (Exception)
       {
        if(EnglishActive == true)
         {
          return("Base64 decode failure");
         }
        else
         {
          return("Base64 decode Fehler");
         } // if-else ende         
       } // try-catch ende
     } // Decode ende


    /// <summary>
    /// Only a reply that starts with "334" is a challenge; its first three characters are
    /// stripped. For "334 VXNlcm5hbWU6" the rest keeps its leading space, which
    /// Convert.FromBase64String ignores as whitespace.
    /// </summary>
    public static string Decode334(string StringToDecode334, bool EnglishActive)
     {
      if(StringToDecode334.StartsWith("334"))
       {
        string DecodedString = StringToDecode334.Remove(0,3);
        DecodedString = Base64DecodeEncode.Decode(DecodedString, EnglishActive);        			
        // The decoded text, or the failure message, is appended in brackets after the untouched
        // reply.
        StringToDecode334 = StringToDecode334 + " (" + DecodedString + ")";
        return StringToDecode334;
       } //if ende
      else
       {
        return StringToDecode334;
       } // if-else ende
     } // Decode334 ende
   } // Class ende
 } // Namespace ende   
