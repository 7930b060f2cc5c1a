/*
 * Device registration error codes with gaps. Members without a value follow the previous one, so
 * UnknownClientVersion is 4 and MissingDeviceUserNameOrPassword is 7.
 */
namespace Microsoft.Crm.Services.Utility
{
	public enum DeviceRegistrationErrorCode
	{
		Unknown,
		InterfaceDisabled,
		InvalidRequestFormat = 3,
		UnknownClientVersion,
		BlankPassword = 6,
		MissingDeviceUserNameOrPassword,
		InvalidParameterSyntax,
		InvalidCharactersInCredentials,
		InternalError = 11,
		DeviceAlreadyExists = 13
	}
}
