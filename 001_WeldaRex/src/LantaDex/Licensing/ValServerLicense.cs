/*
 * Single-method contract that receives a Windows Forms Form and a string.
 */
using System;
using System.Windows.Forms;

namespace LantaDex.Licensing
{
	public interface ValServerLicense
	{
		void DeleteAlgo(Form instance, String ord);
	}
}
