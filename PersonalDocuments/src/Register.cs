/*
 * Register wraps two SOAP calls, each sent through Invoke, and returns the first element of the
 * result array cast to bool. The constructor reads the service URL from configuration, so that
 * setting must exist before any call. The second class only gives the same client another
 * namespace and adds nothing to it.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace PersonalDocuments.Register
{
	/// <summary>
	/// SOAP 1.1 client of the registration web service; its address is appSettings RegisterService.
	/// </summary>
	[WebServiceBinding(Name = "RegisterSoap", Namespace = Register.ServiceNamespace)]
	public class Register : SoapHttpClientProtocol
	{
		public const string ServiceNamespace = "http://tempuri.org/";

		public Register()
		{
			this.Url = System.Configuration.ConfigurationSettings.AppSettings["RegisterService"];
		}

		[SoapDocumentMethod(ServiceNamespace + "IsAlive", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace,
			Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public bool IsAlive()
		{
			return (bool)this.Invoke("IsAlive", new object[0])[0];
		}

		[SoapDocumentMethod(ServiceNamespace + "WriteRegistrationInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace,
			Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public bool WriteRegistrationInfo(string lastName, string firstName, string email, string city, string country, string machineId)
		{
			// Arguments are passed in the order of the method's parameters. Invoke maps them to
			// the request's elements in that order.
			return (bool)this.Invoke("WriteRegistrationInfo", new object[] { lastName, firstName, email, city, country, machineId })[0];
		}
	}
}

namespace PersonalDocuments.com.selvoro.www
{
	/// <summary>
	/// The same registration web service under the name Form1 asks IsAlive by.
	/// </summary>
	[WebServiceBinding(Name = "RegisterSoap", Namespace = PersonalDocuments.Register.Register.ServiceNamespace)]
	public class Register : PersonalDocuments.Register.Register
	{
	}
}
