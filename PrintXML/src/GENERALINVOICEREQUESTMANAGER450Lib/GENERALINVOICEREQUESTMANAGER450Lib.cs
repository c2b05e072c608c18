/*
 * Declares five integer enums that mirror types of a COM type library. Each carries a
 * TypeIdentifierAttribute with one shared scope GUID and its full name, so the runtime treats it
 * as equivalent to the library's own type when values cross the interop boundary. The numeric
 * values must stay exactly as declared, because only the raw integer crosses that boundary.
 */
namespace GENERALINVOICEREQUESTMANAGER450Lib {
    
    
    /// <summary>
    /// Values 2 and 3 are not declared; casting either integer still yields an EsrType value, just
    /// one without a name.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("11aeceb8-22af-4a14-a9d7-5c77fbaa310e", "GENERALINVOICEREQUESTMANAGER450Lib.EsrType")]
    public enum EsrType {
        
        en9to16or27 = 0,
        
        en9to16or27plus = 1,
        
        enRedPayinSlip = 4,
        
        enEsrQR = 5,
        
        enEsrQRplus = 6,
        
        enRedPayinSlipQR = 7,
    }
    
    /// <summary>
    /// Every value is a distinct power of two (1, 2, 4, 8, 16), although the enum has no Flags
    /// attribute.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("11aeceb8-22af-4a14-a9d7-5c77fbaa310e", "GENERALINVOICEREQUESTMANAGER450Lib.PlaceType")]
    public enum PlaceType {
        
        enPlacePractice = 1,
        
        enPlaceHospital = 2,
        
        enPlaceLab = 4,
        
        enPlaceAssociation = 8,
        
        enPlaceCompany = 16,
    }
    
    /// <summary>
    /// Values are powers of two from 1 to 4194304, with 8192 and 32768 skipped.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("11aeceb8-22af-4a14-a9d7-5c77fbaa310e", "GENERALINVOICEREQUESTMANAGER450Lib.RoleType")]
    public enum RoleType {
        
        enRolePhysician = 1,
        
        enRolePhysiotherapist = 2,
        
        enRoleChiropractor = 4,
        
        enRoleErgotherapist = 8,
        
        enRoleNutritionist = 16,
        
        enRoleMidwife = 32,
        
        enRoleLogotherapist = 64,
        
        enRoleHospital = 128,
        
        enRolePharmacist = 256,
        
        enRoleDentist = 512,
        
        enRoleLabTechnician = 1024,
        
        enRoleDentalTechnician = 2048,
        
        enRoleOtherTechnician = 4096,
        
        enRolePsychologist = 16384,
        
        enRoleWholesaler = 65536,
        
        enRoleNursingStaff = 131072,
        
        enRoleTransport = 262144,
        
        enRoleDruggist = 524288,
        
        enRoleNaturopathicDoctor = 1048576,
        
        enRoleNaturopathicTherapist = 2097152,
        
        enRoleOther = 4194304,
    }
    
    /// <summary>
    /// enMale is 0, so an uninitialized SexType field reads as enMale.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("11aeceb8-22af-4a14-a9d7-5c77fbaa310e", "GENERALINVOICEREQUESTMANAGER450Lib.SexType")]
    public enum SexType {
        
        enMale = 0,
        
        enFemale = 1,
    }
    
    /// <summary>
    /// enNo is 0, so a default-initialized field reads as enNo.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("11aeceb8-22af-4a14-a9d7-5c77fbaa310e", "GENERALINVOICEREQUESTMANAGER450Lib.YesNoType")]
    public enum YesNoType {
        
        enNo = 0,
        
        enYes = 1,
    }
}
