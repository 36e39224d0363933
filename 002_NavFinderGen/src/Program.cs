/*
 * Converts a text export into semicolon-separated "type;id;caption" lines, reading the source as
 * code page 850. A CaptionML line resets the state, and a following line containing
 * "<languageCode>=" supplies the caption. A RunObjectType line sets the numeric type. A
 * RunObjectID line then writes one row unless that id and type pair was already written. Main
 * checks the arguments, runs the conversion and prints either the row count or the exception
 * message.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace NavFinderGen
{
	class Program
	{
		static void Main(string[] args)
		{
      Console.WriteLine("NavFinder Dat-File Generator for NavFinder version 1.01\n");

      try
	    {
		    if (args.Length != 3)
		    {
			    throw new Exception("The syntax of this command is:\n\nNavFinderGen SOURCEFILE DESTINATIONFILE LANGUAGECODE");
		    }

		    if (!File.Exists(args[0]))
            {
		    	throw new Exception("File not found.");
            }

            int rows = Parse(args[0], args[1], args[2]);

			Console.WriteLine("File successfully generated with {0} items.", rows);     
	    }
	    catch (Exception ex)
	    {
		    Console.WriteLine(ex.Message);
	    }

      Console.WriteLine("\nPress any key to continue...");
      // Runs after both success and failure, so output always waits for a keypress.
      Console.ReadKey();
		}

    static private int Parse(string source, string destination, string languageCode)
    {
      using (StreamReader file = new StreamReader(source, System.Text.Encoding.GetEncoding(850)))
      using (StreamWriter output = new StreamWriter(destination))
      {
        string line;

        bool isCaption = false;

        string caption = string.Empty;
        int type = 0;

        List<Item> allItems = new List<Item>();

        while ((line = file.ReadLine()) != null)
        {
          //Caption
          if (line.IndexOf("CaptionML") > 0)
          {
            // Resetting type to 0 means an id line is ignored until a RunObjectType follows this
            // caption.
            isCaption = true;
            type = 0;
            caption = string.Empty;
          }

          if (isCaption && line.IndexOf(languageCode + "=") > 0)
          {
            int p1 = line.IndexOf(languageCode);
            int p2 = line.IndexOf("=", p1) + 1;
            int p3 = line.IndexOf("]");

            // Caption ends at the first "]" or, lacking one, the first ";", e.g. "ENU=Sales;"
            // gives "Sales".
            if (p3 < 0) p3 = line.IndexOf(";");

            caption = line.Substring(p2, p3 - p2);
          }

          //Form
          if (line.IndexOf("RunObjectType=Form;") > 0)
          {
            type = 2;
          }

          //Report
          if (line.IndexOf("RunObjectType=Report;") > 0)
          {
            type = 3;
          }

          //Dataport
          if (line.IndexOf("RunObjectType=Dataport;") > 0)
          {
            type = 4;
          }

          //Codeunit
          if (line.IndexOf("RunObjectType=Codeunit;") > 0)
          {
            type = 5;
          }

          //XMLport
          if (line.IndexOf("RunObjectType=XMLport;") > 0)
          {
            type = 6;
          }

          if (line.IndexOf("RunObjectID=") > 0 && type > 0)
          {
            // Id lies between the line's first "=" and first ";", e.g. "RunObjectID=21;" gives
            // "21".
            int p2 = line.IndexOf("=") + 1;
            int p3 = line.IndexOf(";");

            string id = line.Substring(p2, p3 - p2);

            // Linear search over written rows; a repeated id and type keeps only its first
            // caption.
            if (allItems.Where(i => i.Id.Equals(id) && i.Type.Equals(type)).FirstOrDefault() == null)
            {
              output.WriteLine(
                type.ToString() + ";" +
                id + ";" +
                caption
                );

              allItems.Add(new Item() { Id = id, Type = type, Caption = caption });
            }
          
            // Clears the flag so a caption is only picked up after the next CaptionML, which also
            // clears the old caption text.
            isCaption = false;
          }
        }

        // Equals the number of rows written, since only unique items are added.
        return allItems.Count;
      }

    }

		/// <summary>
		/// One written row, kept for the duplicate check.
		/// </summary>
		class Item
		{
      public string Id { get; set; }
      public string Caption { get; set; }
      public int Type { get; set; }
		}
	}
}
