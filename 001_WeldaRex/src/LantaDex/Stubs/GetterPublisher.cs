/*
 * Decodes response frames into MapFieldWatcher values and turns those values back into text.
 * Frames are read at fixed offsets: a response code sits at byte 10 and its payload follows at
 * byte 11 or 12. WriteException reads that code as a single byte, while DeleteException and
 * SetException read a 16-bit value. PrepareException picks one of the two decoders from the global
 * AccountField._PropertyField flag. Both decoders use small byte-to-enum tables that return UNKONW
 * for codes they do not list. ManageException and ForgotException work on enum names, so renaming
 * an enum member changes their output.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace LantaDex.Stubs
{
	public class GetterPublisher
	{	
		public GetterPublisher()
		{
			global::WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
		}
		
		/// <summary>
		/// Returns one entry per set bit in the 16-bit word at offset 14, but only for a code 0x10
		/// frame exactly 16 bytes long. Any other frame gives an empty array, never null. Example:
		/// a word of 0x0005 gives PROFILE_UPDATE_A2DP and PROFILE_UPDATE_HF, and bits above 0x20
		/// are ignored.
		/// </summary>
		public static global::WeldaRex.Watchers.MapFieldWatcher[] SetException(byte[] instance)
		{				
			List<global::WeldaRex.Watchers.MapFieldWatcher>  _Key = new List<WeldaRex.Watchers.MapFieldWatcher>();
			if (instance.Length < 13)
              return _Key.ToArray(); 
            
            // BitConverter reads bytes 10 and 11 in host byte order, so on a little-endian machine
            // byte 10 is the low byte.
            UInt16 rsp = BitConverter.ToUInt16(instance, 10);
            
            if (rsp == 0x10)
            {
                if (instance.Length == 16)
                {
                    UInt16 module = BitConverter.ToUInt16(instance, 12);
                    UInt16 rsp_up = BitConverter.ToUInt16(instance, 14);
                                            
                    if ((rsp_up & 0x01) == 0x01)
                        _Key.Add(WeldaRex.Watchers.MapFieldWatcher.PROFILE_UPDATE_A2DP);
                    
                    if ((rsp_up & 0x02) == 0x02)
                        _Key.Add(WeldaRex.Watchers.MapFieldWatcher.PROFILE_UPDATE_AVRCP);
                    
                    if ((rsp_up & 0x04) == 0x04)
                        _Key.Add(WeldaRex.Watchers.MapFieldWatcher.PROFILE_UPDATE_HF);
                    
                    if ((rsp_up & 0x08) == 0x08)
                        _Key.Add(WeldaRex.Watchers.MapFieldWatcher.PROFILE_UPDATE_HS);

                    if ((rsp_up & 0x10) == 0x10)
                        _Key.Add(WeldaRex.Watchers.MapFieldWatcher.PROFILE_UPDATE_SPP);
                    
                    if ((rsp_up & 0x20) == 0x20)
                        _Key.Add(WeldaRex.Watchers.MapFieldWatcher.PROFILE_UPDATE_GATT);
                }
            }            
			
			return _Key.ToArray();
		}
		
		/// <summary>
		/// Both decoders take the same raw frame; the global flag alone decides whether byte 10 is
		/// read as one byte or as a 16-bit code.
		/// </summary>
		public static global::WeldaRex.Watchers.MapFieldWatcher PrepareException(byte[] value)
		{
			if(global::WeldaRex.Filters.AccountField._PropertyField)
                return WriteException(value);
            else
                return DeleteException(value);
		}
		
		public static string SortException(global::WeldaRex.Watchers.MapFieldWatcher key)
		{
			return key.ToString();
		}
		
		/// <summary>
		/// Fewer than 12 bytes leaves no code and state byte to read, so the result is NO_DATA.
		/// Code 3 also needs byte 12, so a 12-byte frame with code 3 falls through to UNKONW.
		/// </summary>
		public static global::WeldaRex.Watchers.MapFieldWatcher WriteException(byte[] v)
		{
            if (v.Length < 12)
                return WeldaRex.Watchers.MapFieldWatcher.NO_DATA;
            
            byte response = v[10];
            if (response == 0)
            {
         	   	return WeldaRex.Watchers.MapFieldWatcher.UNKONW;
            }
            else if (response == 1)
            {
                byte state = v[11];
                return PopException(state);
            }
            else if (response == 3 && !(v.Length < 13))
            {
                // For code 3 the returned role is decoded from byte 12 through CustomizeException.
                byte role = v[11];
                byte reason = v[12];
                return CustomizeException(reason);
            }
            else if (response == 8)
            {
                byte adp = v[11];
                return VerifyException(adp);
            }
            else if (response == 9)
            {
                byte tr_status = v[11];
                return PatchException(tr_status);
            }           
            else if (response == 0x70)
            {
                return WeldaRex.Watchers.MapFieldWatcher.TR_ALL_STATE;
            }
            
            return WeldaRex.Watchers.MapFieldWatcher.UNKONW;
		}
		
		/// <summary>
		/// Reads four status bytes from a frame of at least 38 bytes and returns them in the order
		/// state, role, adapter, charger. Null or short input gives null rather than an empty
		/// array.
		/// </summary>
		public static global::WeldaRex.Watchers.MapFieldWatcher[] CreateException(byte[] reference)
		{					
           if (reference == null)return null;
           
           if (reference.Length < 38) return null;                                                                                                                                                                      
		   List<global::WeldaRex.Watchers.MapFieldWatcher> _Dictionary = new List<global::WeldaRex.Watchers.MapFieldWatcher>();
     
            _Dictionary.Add(PopException(reference[12]));
            _Dictionary.Add(CustomizeException(reference[17]));
            _Dictionary.Add(VerifyException(reference[19]));
            _Dictionary.Add(PatchException(reference[21]));		
            	
            return _Dictionary.ToArray();
		}

		/// <summary>
		/// Charger codes 0x00 to 0x0b map one-to-one onto TR_CHARGER values. For example, 0x03
		/// gives TR_CHARGER_CC, and 0x0c or above gives UNKONW.
		/// </summary>
		public static global::WeldaRex.Watchers.MapFieldWatcher PatchException(byte flags_var1)
		{
			if (flags_var1 == 0x00)
				return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_IDLE;             
            else if (flags_var1 == 0x01)
				return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_TC;
             
            else if (flags_var1 == 0x02)
				return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_PRECG;
             
            else if (flags_var1 == 0x03)
				return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_CC;
            
            else if (flags_var1 == 0x04)
                return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_CV;
            
            else if (flags_var1 == 0x05)
                return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_COMPLETE;
            
            else if (flags_var1 == 0x06)
                return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_RECAG;
            
            else if (flags_var1 == 0x07)
                return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_BAT_OVER;
            
            else if (flags_var1 == 0x08)
                return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_ADT_MIN_NOT_GD;
            
            else if (flags_var1 == 0x09)
                return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_ADT_MAX_NOT_GD;
            
            else if (flags_var1 == 0x0a)
                return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_TO;
            
            else if (flags_var1 == 0x0b)
                return WeldaRex.Watchers.MapFieldWatcher.TR_CHARGER_ERROR;
			
			return WeldaRex.Watchers.MapFieldWatcher.UNKONW;				
		}
		
		/// <summary>
		/// Codes 0x00 to 0x04 give the TR_ADAPTER values. Code 0x00 yields TR_ADAPTER_UNKNOW, which
		/// differs from the general UNKONW returned for 0x05 and above.
		/// </summary>
		public static global::WeldaRex.Watchers.MapFieldWatcher VerifyException(byte last_low)
		{
			if (last_low == 0x00)
				return WeldaRex.Watchers.MapFieldWatcher.TR_ADAPTER_UNKNOW;
                
            else if (last_low == 0x01)
				return WeldaRex.Watchers.MapFieldWatcher.TR_ADAPTER_PLUG;
             
            else if (last_low == 0x02)
				return WeldaRex.Watchers.MapFieldWatcher.TR_ADAPTER_NUPLUG;
             
            else if (last_low == 0x03)
				return WeldaRex.Watchers.MapFieldWatcher.TR_ADAPTER_UNPLUG_DETECT;
             
            else if (last_low == 0x04)
				return WeldaRex.Watchers.MapFieldWatcher.TR_ADAPTER_APT_MIN_NOT_GOOD;
			
			return WeldaRex.Watchers.MapFieldWatcher.UNKONW;		
		}
		
		/// <summary>
		/// Codes 0x00 to 0x03 give the TR_ROLE values, and MapException counts all four as roles.
		/// </summary>
		public static global::WeldaRex.Watchers.MapFieldWatcher CustomizeException(byte identamount)
		{
			if (identamount == 0x00)
				return WeldaRex.Watchers.MapFieldWatcher.TR_ROLE_STANDALONE;
             
            else if (identamount == 0x01)
				return WeldaRex.Watchers.MapFieldWatcher.TR_ROLE_PRIMARY;
             
            else if (identamount == 0x02)
				return WeldaRex.Watchers.MapFieldWatcher.TR_ROLE_SECONDARY;
             
            else if (identamount == 0x03)
				return WeldaRex.Watchers.MapFieldWatcher.TR_ROLE_AUTO_CONNECTING;
			
			return WeldaRex.Watchers.MapFieldWatcher.UNKONW;	
		}

		/// <summary>
		/// Codes 0x00 to 0x0C give the TR_MMI_STATE values in order. For example, 0x06 gives
		/// TR_MMI_STATE_PLAYING, and 0x0D or above gives UNKONW.
		/// </summary>
		public static global::WeldaRex.Watchers.MapFieldWatcher PopException(byte setup)
		{
			if (setup == 0x00)
				return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_POWER_OFF;
             
            else if (setup == 0x01)
				return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_POWER_ON;
             
            else if (setup == 0x02)
				return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_STANDBY;
             
            else if (setup == 0x03)
				return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_PAIRING;
            
            else if (setup == 0x04)
                return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_LINK_BACK;
            
            else if (setup == 0x05)
                return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_CONNECTED;
            
            else if (setup == 0x06)
                return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_PLAYING;
            
            else if (setup == 0x07)
                return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_INCOMING_CALL;
            
            else if (setup == 0x08)
                return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_OUTGOING_CALL;
            
            else if (setup == 0x09)
                return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_VOICE_RECOGNITION_ONGOING;
            
            else if (setup == 0x0A)
                return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_CALL_ACTIVE;
            
            else if (setup == 0x0b)
                return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_CALL_ACTIVE_WITH_CALL_WAITING;
            
            else if (setup == 0x0C)
                return WeldaRex.Watchers.MapFieldWatcher.TR_MMI_STATE_CALL_ACTIVE_WITH_CALL_HOLD;
			
			return WeldaRex.Watchers.MapFieldWatcher.UNKONW;	
		}
		
		/// <summary>
		/// Decodes the 16-bit code at offset 10, with its result byte at offset 12. Codes 1 and 2
		/// go through LoginException and AwakeException. Codes 3 to 6 give OK for a zero byte and
		/// FAIL for any other value. Code 0x10 gives only PROFILE_UPDATE, since SetException
		/// supplies the bit list.
		/// </summary>
		public static global::WeldaRex.Watchers.MapFieldWatcher DeleteException(byte[] v)
		{
			if (v.Length < 13)
              return WeldaRex.Watchers.MapFieldWatcher.NO_DATA;
            
            UInt16 rsp = BitConverter.ToUInt16(v, 10);
            byte response = v[12];
            
            if (rsp == 0x01)
            {
                return LoginException(response);
            }
            else if (rsp == 0x02)
            {
                return AwakeException(response);
            }
            else if (rsp == 0x03)
            {
                if (response == 0x00)
                    return WeldaRex.Watchers.MapFieldWatcher.USER_LINKBACK_OK;
                else
                    return WeldaRex.Watchers.MapFieldWatcher.USER_LINKBACK_FAIL;
            }
            else if (rsp == 0x04)
            {
                if (response == 0x00)
                    return WeldaRex.Watchers.MapFieldWatcher.USER_PTP_PAIRING_OK;
                else
                    return WeldaRex.Watchers.MapFieldWatcher.USER_PTP_PAIRING_FAIL;
            }
            else if (rsp == 0x05)
            {
                if (response == 0x00)
                    return WeldaRex.Watchers.MapFieldWatcher.USER_PTP_CREATE_CONN_OK;
                else
                    return WeldaRex.Watchers.MapFieldWatcher.USER_PTP_CREATE_CONN_FAIL;
            }
            else if (rsp == 0x06)
            {
                if (response == 0x00)
                    return WeldaRex.Watchers.MapFieldWatcher.USER_PTP_HANDOVER_OK;
                else
                    return WeldaRex.Watchers.MapFieldWatcher.USER_PTP_HANDOVER_FAIL; 
            }
            else if (rsp == 0x10)
            {
                return WeldaRex.Watchers.MapFieldWatcher.PROFILE_UPDATE;
            }
            else if (rsp == 0x80)
            {
                // A 15-byte frame with code 0x80 carries a module byte at 12 and its value at 14.
                // Modules 0x41 and 0x71 decode through LoginException and AwakeException. Any
                // other module or length gives plain MMI_CMD_RESPONSE.
                if (v.Length == 15)
                {
                    byte module = v[12];
                    byte qty = v[13];
                    response = v[14];

                    if (module == 0x41)
                    {
                        return LoginException(response);
                    }
                    else if (module == 0x71)
                    {
                        return AwakeException(response);
                    }
                }

                return WeldaRex.Watchers.MapFieldWatcher.MMI_CMD_RESPONSE;
            }
           
            
            return WeldaRex.Watchers.MapFieldWatcher.UNKONW;
		}
		
		/// <summary>
		/// Codes 0x00 to 0x02 give the USER_PTP role values; anything else gives UNKONW.
		/// </summary>
		public static global::WeldaRex.Watchers.MapFieldWatcher AwakeException(byte def_end)
		{
			if (def_end == 0x00)
				return WeldaRex.Watchers.MapFieldWatcher.USER_PTP_STANDALONE;
             
            else if (def_end == 0x01)
				return WeldaRex.Watchers.MapFieldWatcher.USER_PTP_PRIMARY;
             
            else if (def_end == 0x02)
				return WeldaRex.Watchers.MapFieldWatcher.USER_PTP_SECONDARY;			
			return WeldaRex.Watchers.MapFieldWatcher.UNKONW;		
		}
		
		/// <summary>
		/// Power-on is code 0x0E, so 0x01 falls through to UNKONW. The other states use 0x00 and
		/// 0x02 to 0x09.
		/// </summary>
		public static global::WeldaRex.Watchers.MapFieldWatcher LoginException(byte resHigh)
		{
			if (resHigh == 0x00)
				return WeldaRex.Watchers.MapFieldWatcher.USER_MMI_FSM_STATE_POWER_OFF;
             
            else if (resHigh == 0x0E)
				return WeldaRex.Watchers.MapFieldWatcher.USER_MMI_FSM_STATE_POWER_ON;
             
            else if (resHigh == 0x02)
				return WeldaRex.Watchers.MapFieldWatcher.USER_MMI_FSM_STATE_CONNECTABLE;
             
            else if (resHigh == 0x03)
				return WeldaRex.Watchers.MapFieldWatcher.USER_MMI_FSM_STATE_PAIRING;
             
            else if (resHigh == 0x04)
				return WeldaRex.Watchers.MapFieldWatcher.USER_MMI_FSM_STATE_CONNECTED;
            
            else if (resHigh == 0x05)
                return WeldaRex.Watchers.MapFieldWatcher.USER_MMI_FSM_STATE_PLAYING;
            
            else if (resHigh == 0x06)
                return WeldaRex.Watchers.MapFieldWatcher.USER_MMI_FSM_STATE_HSP_HFP_INCOMING;
            
            else if (resHigh == 0x07)
                return WeldaRex.Watchers.MapFieldWatcher.USER_MMI_FSM_STATE_HSP_HFP_OUTGOING;
            
            else if (resHigh == 0x08)
                return WeldaRex.Watchers.MapFieldWatcher.USER_MMI_FSM_STATE_HSP_HFP_TALKING_WITH_SCO;
            
            else if (resHigh == 0x09)
                return WeldaRex.Watchers.MapFieldWatcher.USER_MMI_FSM_STATE_HSP_HFP_TALKING_WITHOUT_SCO;
			
			return WeldaRex.Watchers.MapFieldWatcher.UNKONW;		
		}
		
		/// <summary>
		/// Renders the name of roleField; null input gives the UNKONW name. For PROFILE_UPDATE or
		/// TR_ALL_STATE with a non-empty detail array, it appends the details joined by a separator
		/// string and wrapped between two strings from AwakeSingleton.
		/// </summary>
		public static string ManageException(global::LantaDex.Objects.PrinterCustomerObject var1)
		{
		    string strCommand;
		    if(var1 == null) return WeldaRex.Watchers.MapFieldWatcher.UNKONW.ToString();
            strCommand = global::LantaDex.Stubs.GetterPublisher.SortException(var1.roleField);
                        
            if (var1.roleField == WeldaRex.Watchers.MapFieldWatcher.PROFILE_UPDATE && var1.m_CustomerField != null && var1.m_CustomerField.Length != 0)
            {
            	StringBuilder sbTemp = new StringBuilder();
            	foreach(global::WeldaRex.Watchers.MapFieldWatcher mfw in var1.m_CustomerField)
            	{
            		if(sbTemp.Length > 0) sbTemp.Append(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));					
					// Cuts the PROFILE_UPDATE name plus one more character from each entry, so
					// PROFILE_UPDATE_A2DP becomes A2DP. Every entry name must be longer than that
					// cut, or Substring throws.
					sbTemp.Append(mfw.ToString().Substring(WeldaRex.Watchers.MapFieldWatcher.PROFILE_UPDATE.ToString().Length+1));
				}
				
                strCommand += global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3490) + sbTemp.ToString() + global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380);
            }
            else if (var1.roleField == WeldaRex.Watchers.MapFieldWatcher.TR_ALL_STATE && var1._ConsumerField != null && var1._ConsumerField.Length != 0)
            {             	
         		StringBuilder sbTemp = new StringBuilder();
            	foreach(global::WeldaRex.Watchers.MapFieldWatcher mfw in var1._ConsumerField)
            	{
            		if(sbTemp.Length > 0) sbTemp.Append(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332));					
					// TR_ALL_STATE details keep their full enum names, unlike the shortened
					// profile entries above.
					sbTemp.Append(global::LantaDex.Stubs.GetterPublisher.SortException(mfw));
				}
				
                strCommand += global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3490) + sbTemp.ToString() + global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380);
            }
            
			return strCommand;
		}
		
		/// <summary>
		/// True for the four TR_ROLE values and the three USER_PTP role values, which are exactly
		/// the non-UNKONW results of CustomizeException and AwakeException.
		/// </summary>
		public static bool MapException(global::WeldaRex.Watchers.MapFieldWatcher def)
		{
			return def == global::WeldaRex.Watchers.MapFieldWatcher.TR_ROLE_STANDALONE ||
				def == global::WeldaRex.Watchers.MapFieldWatcher.TR_ROLE_PRIMARY ||
				def == global::WeldaRex.Watchers.MapFieldWatcher.TR_ROLE_SECONDARY ||
				def == global::WeldaRex.Watchers.MapFieldWatcher.TR_ROLE_AUTO_CONNECTING ||
                def == global::WeldaRex.Watchers.MapFieldWatcher.USER_PTP_STANDALONE ||
                def == global::WeldaRex.Watchers.MapFieldWatcher.USER_PTP_PRIMARY ||
                def == global::WeldaRex.Watchers.MapFieldWatcher.USER_PTP_SECONDARY;	
		}
		
		/// <summary>
		/// Lists every enum value except NO_DATA, MMI_CMD_RESPONSE, UNKONW and PROFILE_UPDATE. It
		/// then splits the rest by a name prefix from AwakeSingleton(161004): isinit true keeps
		/// only names with that prefix, and false keeps only names without it. The two calls
		/// therefore never return the same value.
		/// </summary>
		public static List<global::WeldaRex.Watchers.MapFieldWatcher> ForgotException(bool isinit)
		{
			List<WeldaRex.Watchers.MapFieldWatcher> lstCustomizer = new List<WeldaRex.Watchers.MapFieldWatcher>();
			
			foreach (WeldaRex.Watchers.MapFieldWatcher value in Enum.GetValues(typeof(WeldaRex.Watchers.MapFieldWatcher))) 
            {
            	if(value == WeldaRex.Watchers.MapFieldWatcher.NO_DATA)
            	{
            		continue;
            	}
            	else if (value == WeldaRex.Watchers.MapFieldWatcher.MMI_CMD_RESPONSE)
            	{
            		continue;
            	}
            	else if (value == WeldaRex.Watchers.MapFieldWatcher.UNKONW)
            	{
            		continue;
            	}
            	else if (value == WeldaRex.Watchers.MapFieldWatcher.PROFILE_UPDATE)
            	{
            		continue;
            	}
            	
            	if(isinit)
            	{
            		if(!value.ToString().StartsWith(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(161004)))
            		{
            			continue;
            		}
            	}
            	else
            	{
            		if(value.ToString().StartsWith(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(161004)))
            		{
            			continue;
            		}
            	}
            	
            	lstCustomizer.Add(value);             	       	
            }
            
			return lstCustomizer;
		}
	}
}
