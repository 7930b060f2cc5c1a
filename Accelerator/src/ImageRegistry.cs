using System.Drawing;

namespace Accelerator
{
	/// <summary>
	/// Registry pattern holding common images used in the UI.
	/// </summary>
	public class ImageRegistry{
		private System.Drawing.Image imgLargeBackground;
		private System.Drawing.Image imgSmallBackground;
		private System.Drawing.Image imgMenuCheck;
		private System.Drawing.Image imgMenuInstall;
		private System.Drawing.Image imgMenuRead;
		private System.Drawing.Image imgActionWaitingSmall;
		private System.Drawing.Image imgActionWaitingLarge;
		private System.Drawing.Image imgActionRunningSmall;
		private System.Drawing.Image imgActionRunningLarge;
		private System.Drawing.Image imgActionWarningSmall;
		private System.Drawing.Image imgActionWarningLarge;
		private System.Drawing.Image imgActionErrorSmall;
		private System.Drawing.Image imgActionErrorLarge;
		private System.Drawing.Image imgActionSuccessSmall;
		private System.Drawing.Image imgActionSuccessLarge;
		private static ImageRegistry instance;
    	
		private ImageRegistry(){}
		static ImageRegistry(){
			instance = new ImageRegistry();
		}

		/// <summary>
		/// Return singleton instance
		/// </summary>
		public static ImageRegistry Instance{
			get{return instance;}
		}

		/// <summary>
		/// Initialize/switch the singleton full image registry
		/// </summary>
		public void Initialize(ImageRegistry newRegistry){
			instance = newRegistry;
		}


		/// <summary>
		///  Medium large picture
		/// </summary>
		virtual public Image ImgSmallBackground{
			get{return this.imgSmallBackground;}
			set{this.imgSmallBackground = value;}
		}

		/// <summary>
		///  Left check box showing current step on menu
		/// </summary>
		virtual public Image ImgMenuCheck{
			get{return this.imgMenuCheck;}
			set{this.imgMenuCheck = value;}
		}

		/// <summary>
		///  Install step icon
		/// </summary>
		virtual public Image ImgMenuInstall{
			get{return this.imgMenuInstall;}
			set{this.imgMenuInstall = value;}
		}

		/// <summary>
		///  Read step icon
		/// </summary>
		virtual public Image ImgMenuRead{
			get{return this.imgMenuRead;}
			set{this.imgMenuRead = value;}
		}

		/// <summary>
		///  Left waiting led
		/// </summary>
		virtual public Image ImgActionWaitingSmall{
			get{return this.imgActionWaitingSmall;}
			set{this.imgActionWaitingSmall = value;}
		}

		/// <summary>
		///  Right waiting led
		/// </summary>
		virtual public Image ImgActionWaitingLarge{
			get{return this.imgActionWaitingLarge;}
			set{this.imgActionWaitingLarge = value;}
		}

		/// <summary>
		///  Left running led
		/// </summary>
		virtual public Image ImgActionRunningSmall{
			get{return this.imgActionRunningSmall;}
			set{this.imgActionRunningSmall = value;}
		}
		/// <summary>
		///  Right running led
		/// </summary>
		virtual public Image ImgActionRunningLarge{
			get{return this.imgActionRunningLarge;}
			set{this.imgActionRunningLarge = value;}
		}
		/// <summary>
		///  Left warning led
		/// </summary>
		virtual public Image ImgActionWarningSmall{
			get{return this.imgActionWarningSmall;}
			set{this.imgActionWarningSmall = value;}
		}

		/// <summary>
		///  Right warning led
		/// </summary>
		virtual public Image ImgActionWarningLarge{
			get{return this.imgActionWarningLarge;}
			set{this.imgActionWarningLarge = value;}
		}

		/// <summary>
		///  Left error led
		/// </summary>
		virtual public Image ImgActionErrorSmall{
			get{return this.imgActionErrorSmall;}
			set{this.imgActionErrorSmall = value;}
		}

		/// <summary>
		///  Right error led
		/// </summary>
		virtual public Image ImgActionErrorLarge{
			get{return this.imgActionErrorLarge;}
			set{this.imgActionErrorLarge = value;}
		}

		/// <summary>
		///  Left sucess led
		/// </summary>
		virtual public Image ImgActionSuccessSmall{
			get{return this.imgActionSuccessSmall;}
			set{this.imgActionSuccessSmall = value;}
		}

		/// <summary>
		///  Right success led
		/// </summary>
		virtual public Image ImgActionSuccessLarge{
			get{return this.imgActionSuccessLarge;}
			set{this.imgActionSuccessLarge = value;}
		}

		/// <summary>
		///  Large left image. This is the most common left panel image used with all products
		/// </summary>
		virtual public Image ImgLargeBackground{
			get{return this.imgLargeBackground;}
			set{this.imgLargeBackground = value;}
		}
	}
}
