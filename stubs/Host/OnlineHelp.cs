// Stand-in for the host's online help API (PELTELOR.ElreVia.Core.OnlineHelp): the topic attribute and the help service.
using System;
using System.Globalization;

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
	/// <summary>Names a help topic ("file.chm::/topic.htm") for a class; read by reflection.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
	public sealed class AssociatedOnlineHelpTopicAttribute : Attribute
	{
		public AssociatedOnlineHelpTopicAttribute(string stTopic) { Topic = stTopic; }
		public string Topic { get; }
	}

	public interface IHasAssociatedOnlineHelpTopic
	{
		string GetOnlineHelpKeyword();
		string GetOnlineHelpUrl();
	}

	public interface IOnlineHelpService
	{
		bool HasContextSensitiveHelp(object context, bool bDeep);
		void ShowContextSensitiveHelp(object context);
		void ShowTopic(string stTopic);
		void ShowHomepage();
	}

	public interface IOnlineHelpService2 : IOnlineHelpService
	{
		CultureInfo ActiveCulture { get; set; }
		CultureInfo[] GetAvailableCultures();
	}
}
