namespace Accelerator
{


public enum LangContext
{
    /// <summary>
    /// General
    /// </summary>
    General = 0,
    /// <summary>
    /// DynamicsAX
    /// </summary>
    DynamicsAX = 1,
    /// <summary>
    /// DynamicsNAV
    /// </summary>
    DynamicsNAV = 2,
    /// <summary>
    /// SAPBusinessOne
    /// </summary>
    SAPBusinessOne = 3,
    /// <summary>
    /// SuperOffice
    /// </summary>
    SuperOffice = 4,
    /// <summary>
    /// DynamicsGP
    /// </summary>
    DynamicsGP = 5,
    /// <summary>
    /// DynamicsCRM
    /// </summary>
    DynamicsCRM = 6,
    /// <summary>
    /// DynamicsSL
    /// </summary>
    DynamicsSL = 7,
    /// <summary>
    /// GoogleAnalytics
    /// </summary>
    GoogleAnalytics = 8    
}


}
