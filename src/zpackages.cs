/// <summary>
/// The environment the game's packages and servers run against, from the application's build
/// type: a live build uses production, the others their own.
/// </summary>
public static class zpackages
{
	public enum EAppEnvironment
	{
		Dev,
		QA,
		Prod
	}

	public static EAppEnvironment AppEnv
	{
		get
		{
			if (zApplication.instance == null)
			{
				return EAppEnvironment.Dev;
			}
			switch (zApplication.instance.buildType)
			{
				case zApplication.BuildType.live:
					return EAppEnvironment.Prod;
				case zApplication.BuildType.qa:
					return EAppEnvironment.QA;
				default:
					return EAppEnvironment.Dev;
			}
		}
	}
}
