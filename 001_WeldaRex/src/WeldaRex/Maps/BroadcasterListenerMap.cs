using System;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace WeldaRex.Maps
{
  /// <summary>
  /// Aporta el checksum del bloque de memoria del programa.
  /// </summary>
	public class BroadcasterListenerMap
	{
		public BroadcasterListenerMap()
		{
      InvocationVisitorResolver.PopFilter();
		}
    /// <summary>
    /// Calcula el checksum del bloque de memoria y lo guarda en las posiciones 24556 y 24557.
    /// </summary>
    /// <param name="res">Byte[24576]. Bloque de memoria.</param>
    /// <returns></returns>
    public static byte[] ManageAdapter(byte[] res)
    {
      // Only a 24576-byte image is accepted.
      if (!(24576 == res.Length)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135966));

      // Obtener la suma byte a byte de los bloques de datos. El resultado no se normaliza.
      UInt16 _cks = MapAdapter(res, 0, 24555);

      // guardar csk
      res[24556] = (byte)(_cks & 0xFF);
      // The result is stored low byte first.
      res[24557] = (byte)(_cks >> 8);

      return res;
    }  // Getb

    /// <summary>
    /// Calcular el checksum de un bloque de datos sumando, byte a byte (en palabras de dos bytes)
    /// Todos estos valores se sumarán.
    /// El resultado se normaliza a un Uint16 (solo los dos bytes menos significativos del resultado.
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    public static ushort MapAdapter(byte[] param, int reg_max=0, int dir=24555)
    {
      if (reg_max + dir > param.Length) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135994));

      UInt32 cks = 0;
      UInt32 _val = 0;
      UInt32 a;
      UInt32 b;

      //===
      for (int i = reg_max; i < reg_max + dir; i += 2) // Para cada byte
      {
        a = param[i];
        b = param[i + 1];
        _val = (b << 8) | a;

        // Sumar al checksum global
        cks += _val;
      }

      // Normalizar el checksum a 2 bytes (UInt16)
      for (; cks > 0xFFFF; cks = (cks >> 16) + (cks & 0xFFFF)) ;

      // El resultado en UInt16
      return (ushort)cks;
    } // Getb

  }  // eoc
}
