using System;
using System.Collections;

namespace SMTPTool
 {
  /// <summary>
  /// Marked serializable so the command list can be written out and read back as a saved macro.
  /// </summary>
  [Serializable]
  class MacroSaveStructure
   {   
    public ArrayList CommandArrayList;   

    public MacroSaveStructure()
     {
      CommandArrayList = new ArrayList();
     } // Konstruktor ende
   } // Class ende
 } // Namespace ende
