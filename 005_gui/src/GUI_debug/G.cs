/*
 * Acts as the application's global hub. It holds version constants, mode flags, the shared dialog
 * and form instances, and the current CCode object. Init runs the subsystem initializers in a
 * fixed order inside one try block, then creates the forms, the module library, the network and
 * API layers, and the MIDI and sound players. Callers assign the InitMes progress callback, and
 * any AutoRunMode choice, before calling Init. Close shuts down the NL, Blt and ESP8266 subsystems
 * and asks the music form to quit.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Media;
using n_ImagePanel;
using n_SG_MyControl;
using n_Shape;
using n_CCode;
using n_GUIset;
using n_EXP;
using n_Data;
using n_StartFile;
using n_GUIcoder;
using n_MainSystemData;
using n_OS;
using n_EnginePair;
using n_ESP8266;
using n_NL;
using n_Bitblt;
using n_LAPI;

public static class G{
	public const string Version="4.63.0818";
	public const string VersionShow="4.63";
	public const string VersionMessage="2021.8.18";
	public static bool Alvilix=false;
	public static bool Loongson=false;
	public static bool TanMode=false;
	public static bool ThreadDrive=false;
    public static bool ShowAllVar=false;
	
	/// <summary>
	/// InitMes receives progress text during Init. Most of its calls have no null check, so it must
	/// be assigned before Init runs.
	/// </summary>
	public static bool StartStatus=true;
	public static deleInitMes InitMes;
	public static deleSystemError SystemError;
	
	/// <summary>
	/// When true, Init stops right after creating SimBox, and Close skips the music form.
	/// </summary>
	public static bool AutoRunMode;

    public static n_TextForm.TextForm MyTextInputBox;
    public static n_FlashForm.FlashForm FlashBox;
    public static n_NoteForm.NoteForm NoteBox;
    public static n_UserCodeForm.UserCodeForm UserCodeBox;
    public static n_scommonEXPForm.scommonEXPForm commonEXPBox;
    public static n_extendEXPForm.extendEXPForm extendEXPBox;
    public static n_timeEXPForm.timeEXPForm timeEXPBox;
    public static n_protocolEXPForm.protocolEXPForm protocolEXPBox;
    public static n_UserFuncEXPForm.UserFuncEXPForm UserFuncEXPBox;
    public static n_UserFuncV1EXPForm.UserFuncV1EXPForm UserFuncV1EXPBox;
    public static n_ControlSetForm.ControlSetForm ControlSetBox;
    public static n_ImagePanelSetForm.ImagePanelSetForm ImagePanelSetBox;
    public static n_SpriteSetForm.SpriteSetForm SpriteSetBox;
    public static n_YSelectForm.YSelectForm YSelectBox;
    public static n_KeyboardForm.KeyboardForm KeyboardBox;
    public static n_MusicForm.MusicForm MusicBox;
    public static n_ImageEditForm.Form1 BitmapBox;
    public static n_LatticeForm.LatticeForm LatticeBox;
    public static n_FontForm.FontForm FontBox;
    public static n_DescriptionForm.DescriptionForm DescriptionBox;
    public static n_ExampleForm.ExampleForm ExampleBox;
    public static n_CodeOutForm.CodeForm CodeBox;
    public static n_SimLocateForm.SimLocateForm SimLocateBox;
    public static n_LD3320Form.LD3320Form LD3320Box;
    public static n_USetForm.USetForm USetBox;
    public static n_SimForm.SimForm SimBox;
    public static n_LIDEForm.LIDEForm LIDEBox;
    public static n_PinForm.PinForm PinBox;
    public static n_VexLoaderForm.VexLoaderForm VexLoaderBox;
    public static n_PyLoaderForm.PyLoaderForm PyLoderBox;
    public static n_CodeViewForm.CodeViewForm CodeViewBox;
    public static n_PassForm.PassForm PassBox;
    public static n_ServiceForm.ServiceForm ServiceBox;
    public static n_ScreenForm.ScreenForm ScreenBox;
    public static n_ScreenSetForm.ScreenSetForm ScreenSetBox;
    public static n_PushForm.PushForm PushBox;
    public static n_CompileMessageForm.CompileMessageForm CompileMessageBox;
    public static n_FindForm.FindForm FindBox;
	public static n_NGForm.NGForm NGBox;
	public static n_LAPIForm.LAPIForm LAPIBox;
	public static n_RemoForm.RemoForm RemoBox;
	public static n_ModMngForm.ModMngForm ModMngBox;
    
    public static n_ImagePanel.ImagePanel CGPanel;
    public static RichTextBox FindTextBox;


	public static bool SimulateMode;
    public static bool DebugMode;
    public static bool ShowPythonBox;
    
	/// <summary>
	/// Backing field for the ccode property. VersionSwitch.Switch reads G.ccode.FilePath for user
	/// files, so this must be set before those lookups.
	/// </summary>
	private static CCode v_ccode;
    public static D_MyRefresh MyRefresh;
    public static CCode ccode{
    	get{
    		return v_ccode;
    	}
    	set{
    		v_ccode=value;
    	}
    }

	/// <summary>
	/// Each step runs inside one try block. An exception shows its full text in a message box and
	/// skips every later step, which leaves the remaining subsystems and forms uninitialized.
	/// </summary>
	public static void Init(){
		try{
			InitMes("\n");
			SimulateMode=false;
		    DebugMode=false;
		    ShowPythonBox=false;
			
			// GUIset.Init copies GUIbackColor, so that field must be set before this point.
			GUIset.Init();
	
			EXP.Init();
			
			Shape.Init();
			
			StartFile.Init();
	
			InitMes("\n");
	
			MyControl.Init();
			MyControl.EditEnable=true;
			
			ImagePanel.Init();
		
	        NL.Init();
			Blt.Init();
			GUIcoder.Init();
			// Loads the table that Switch_nofull searches, so this must run before any library
			// file name is switched.
			VersionSwitch.Init();
			n_SOblect.SObject.SOblectInit();
			n_Sprite.Sprite.SpriteInit();
			// The simulator form is created even in AutoRunMode, because this line comes before
			// the early return.
			SimBox=new n_SimForm.SimForm();
			// Returning here skips the descriptive and expression forms, the module library,
			// ESP8266, LAPI and the audio setup.
			if( AutoRunMode ){
				return;
			}
			InitMes("\n");
			DescriptionBox=new n_DescriptionForm.DescriptionForm();
	
			InitMes("\n");
			
			commonEXPBox=new n_scommonEXPForm.scommonEXPForm();
			extendEXPBox=new n_extendEXPForm.extendEXPForm();
			ExampleBox=new n_ExampleForm.ExampleForm();
			
			InitMes("\n");
			LatticeBox=new n_LatticeForm.LatticeForm();
			FontBox=new n_FontForm.FontForm();
			SimLocateBox=new n_SimLocateForm.SimLocateForm();
			
			InitMes("\n");
			CodeBox=new n_CodeOutForm.CodeForm();
			CodeViewBox=new n_CodeViewForm.CodeViewForm();
			
			
			CompileMessageBox=new n_CompileMessageForm.CompileMessageForm();
			
			
			EnginePair.Init();
			// This progress call is the only one guarded against a null callback.
			if( InitMes!=null ){
				InitMes("加载模块库  ");
			}
			n_ModuleLibDecoder.ModuleLibDecoder.Init();
			InitMes("\n");
			
			PushBox=new n_PushForm.PushForm();
			
			ESP8266.Init();
			LAPI.Init();
			
			// The MIDI device is opened before SetTimbre assigns instruments to channels 5 and 6.
			c_MIDI.Music.Open();
			c_PlaySound.PlaySound.Init();
			c_MIDI.Music.SetTimbre(5, 113);
			c_MIDI.Music.SetTimbre(6, 121);
			
		}catch(Exception e){
			System.Windows.Forms.MessageBox.Show(e.ToString() );
		}
	}
	/// <summary>
	/// The NL, Blt and ESP8266 shutdowns sit outside the try, so their exceptions propagate. Only
	/// MusicBox.Quit is guarded, and its errors are discarded.
	/// </summary>
	public static void Close(){
		NL.Close();
		Blt.Close();		
		ESP8266.MyClose();
		try{
			if(!AutoRunMode){
				if(MusicBox != null){
					MusicBox.Quit();
				}
			}
		}catch{
		}
	}
	
	public delegate void D_MyRefresh();
	public delegate void deleInitMes( string Mes );
	public delegate void deleSystemError( string FileName, string ErrorMes );
	
}
