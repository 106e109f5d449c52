using System;
using System.Text;
using WeldaRex.Rules;
using WeldaRex.Resolver;
using WeldaRex.Services;

namespace LantaDex.Models
{
  /// <summary>
  /// One Intel HEX line: byte count, 16-bit address, record type, data and checksum.
  /// </summary>
  public class DefinitionAnnotationModel
  {
    public byte m_CallbackDatabase;     //=== Longitud de la información (>= 0)
    public ushort m_MockDatabase;      //>>> Dirección logica del registro
    public byte _PrinterDatabase;        //=== Función lógica: 0-Datos, 1=Fin de archivo.
    public byte[] _ValDatabase;            // Información binaria.
    public byte structDatabase;       // Checksum.


		public DefinitionAnnotationModel(string spec)
    {
      InvocationVisitorResolver.PopFilter();
      //=== FORMATO: ":10FC00000244...65\n"
      spec = spec.Trim();
      if (!spec.StartsWith(AnnotationAdvisorRule.AwakeSingleton(578))) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135826));
      // The leading mark is dropped. Two hex digits make one byte, so an odd length cannot be
      // split.
      spec = spec.Substring(1);

      if (spec.Length % 2 != 0)
      {
        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135866));
      }

      try
      {
        // A conversion error, or a line shorter than its count says, is wrapped below under one
        // message prefix.
        byte[] point = PrototypeObserverService.RemovePublisher(spec);

        // Separar la linea en bloques
        m_CallbackDatabase = point[0];
        // The address is big-endian in the line. Swapping the bytes for BitConverter turns "FC00"
        // into 0xFC00.
        m_MockDatabase = BitConverter.ToUInt16(new byte[] { point[2], point[1] }, 0);
        _PrinterDatabase = point[3];

        // Sacar el bloque de datos de la línea
        _ValDatabase = new byte[m_CallbackDatabase];
        // Bytes after the checksum position are ignored.
        Array.Copy(point, 4, _ValDatabase, 0, _ValDatabase.Length);

        // Sacar el checksum
        structDatabase = point[4 + m_CallbackDatabase];

      }
      catch (Exception err)
      {
        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135894) + err.Message);
      }

      // Checksum
      if (!(Checksum() == structDatabase))
      {
        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135920));
      } // is 
    } // Cd

    public override string ToString()
    {
      StringBuilder capital = new StringBuilder();

      capital.Append(AnnotationAdvisorRule.AwakeSingleton(16496) + m_CallbackDatabase.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));
      capital.Append(AnnotationAdvisorRule.AwakeSingleton(135956) + m_MockDatabase.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(15762));
      capital.Append(AnnotationAdvisorRule.AwakeSingleton(16496) + _PrinterDatabase.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));
      capital.Append(AnnotationAdvisorRule.AwakeSingleton(16496) + BitConverter.ToString(_ValDatabase) + AnnotationAdvisorRule.AwakeSingleton(15762));
      capital.Append(AnnotationAdvisorRule.AwakeSingleton(135956) + structDatabase.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(15762));

      return capital.ToString();
    } // TS

    /// <summary>
    /// Calcular el checksum según el algoritmo de [http://es.wikipedia.org/wiki/Intel_HEX]
    /// 1.- Sumar los bytes.
    /// 2.- Invertir la suma ( Suma hexa xor FF (o complemento uno)).
    /// 3.- Sumar uno.
    /// </summary>
    /// <returns></returns>
    private byte Checksum()
    {
      byte cks;
      // Both address bytes are summed, so their order here does not matter.
      byte[] baddress = BitConverter.GetBytes(m_MockDatabase);

      // En el acumulador de sumas
      cks  = m_CallbackDatabase;
      cks += _PrinterDatabase;
      cks += baddress[0];
      cks += baddress[1];

      // El bloque de datos
      for (int i = 0; i < _ValDatabase.Length; i++)
      {
        cks += _ValDatabase[i];
      }

      // invertir los bits; C2 binario
      cks = (byte)(~cks + 0x01);
      return cks;
    } // Ch
  }  // eoc
}
