/*
 * Holds seventeen user-profile strings, from age range and birthdate to contact details and
 * locale, and flattens them into a dictionary named "demographic".
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	public class PerformanceMetricDemographic : IPerformanceMetric
	{
		public PerformanceMetricDemographic()
		{
		}

		public string Metric {
			get {
				return "demographic";
			}
		}

		public string AgeMax { get; set; }
		public string AgeMin { get; set; }
		public string Birthdate { get; set; }
		public string City { get; set; }
		public string Country { get; set; }
		public string Email { get; set; }
		public string EmailStatus { get; set; }
		public string FirstName { get; set; }
		public string Gender { get; set; }
		public string IpCountry { get; set; }
		public string LastName { get; set; }
		public string Locale { get; set; }
		public string Phone { get; set; }
		public string PictureUrl { get; set; }
		public string State { get; set; }
		public string Timezone { get; set; }
		public string UserName { get; set; }

		public Dictionary<string,object> ToJson()
		{
			// A new dictionary is built on each call, so callers may change the result without
			// touching this object; Add cannot throw here because every key is a distinct literal.
			Dictionary<string, object> dict = new Dictionary<string,object>();

			// Null properties are still added, so every key is always present: an unset Phone, for
			// example, yields "phone" mapped to null.
			dict.Add("ageMax", AgeMax);
			dict.Add("ageMin", AgeMin);
			dict.Add("birthdate", Birthdate);
			dict.Add("city", City);
			dict.Add("country", Country);
			dict.Add("email", Email);
			dict.Add("emailStatus", EmailStatus);
			dict.Add("firstName", FirstName);
			dict.Add("gender", Gender);
			dict.Add("ipCountry", IpCountry);
			dict.Add("lastName", LastName);
			dict.Add("locale", Locale);
			dict.Add("phone", Phone);
			dict.Add("pictureUrl", PictureUrl);
			dict.Add("state", State);
			dict.Add("timezone", Timezone);
			dict.Add("userName", UserName);

			return dict;
		}
	}
}
