/*
 * Loads a file of Intel HEX style text records and assembles them into a memory image. The
 * constructor parses every line into a DefinitionAnnotationModel, keeping file order. PopAdapter
 * then copies each data record into a 0xFF-filled byte array of the size given at construction,
 * stopping at the end-of-file record.
 */
using System;
using System.IO;
using System.Collections.Generic;

using LantaDex.Definitions;
using LantaDex.Models;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace WeldaRex.Filters
{
  public class TestsResolverFilter
  {
    List<DefinitionAnnotationModel> filterDatabase = new List<DefinitionAnnotationModel>();
    int m_GetterDatabase = 0;
    string m_StrategyDatabase = "";

    public List<DefinitionAnnotationModel> CustomizeAdapter()
    {
      return filterDatabase;
    }
    public string DeleteAdapter()
    {
      return m_StrategyDatabase;
    }

    public TestsResolverFilter(string last, int flagspol)
    {
      InvocationVisitorResolver.PopFilter();
      m_GetterDatabase = flagspol;
      // Only the file name without its directory is kept, and DeleteAdapter returns it.
      m_StrategyDatabase = (new FileInfo(last)).Name;

      //=== Leer el archivo
      string[] lins = File.ReadAllLines(last);

      //=== Eliminar la lista anterior
      filterDatabase.Clear();

      //=== Guardar en la lista todos los dicccionarios del archivo
      foreach (string lin in lins)
      {
        // A line the model rejects throws out of this constructor, so one bad line aborts the
        // whole load.
        DefinitionAnnotationModel dicc = new DefinitionAnnotationModel(lin);
        filterDatabase.Add(dicc);
      } //Eofe
    } // Cd
    /* ============================================================================================== */
    /// <summary>
    /// Obtener la imagen de memoria.
    /// </summary>
    /// <returns></returns>
    public byte[] PopAdapter()
    {
      // Inicializar la matriz de datos de regreso
      byte[] res = new byte[m_GetterDatabase];
      for (int i = 0; i < res.Length; i++) res[i] = 0xff;

      bool faltaron;
      int _base_dir;

      // Inicializar variables
      faltaron = false;
      _base_dir = 0;

      foreach (DefinitionAnnotationModel dicc in filterDatabase)
      {
        if (dicc._PrinterDatabase == 0)
        {
          // Array.Copy throws if the record runs past the image; for example, 16 bytes at 0x5FF8
          // in a 24576-byte image would end at 24584.
          int dir = dicc.m_MockDatabase + _base_dir;
          Array.Copy(dicc._ValDatabase, 0, res, dir, dicc._ValDatabase.Length);
        }
        else if (dicc._PrinterDatabase == 1)
        {
          faltaron = true;
          break;
        }
        else if (dicc._PrinterDatabase == 4)
        {
          // Bytes 0x00,0x01 give 1 << 16 = 65536 and throw. Only 0x0000 passes, so the base always
          // stays 0.
          _base_dir = ((dicc._ValDatabase[0] << 8) | dicc._ValDatabase[1]) << 16;
          if (_base_dir != 0) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135682) + _base_dir.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
        }
        else
        {
          throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135730) + dicc._PrinterDatabase.ToString());
        }
      }  // eofe

      // A file without an end-of-file record throws even if all its data was copied.
      if (!faltaron) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135784));

      return res;
    } // IVE
  }  // eoc
}
