using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo( "WelroTor.UI" )]
[assembly: InternalsVisibleTo( "PreBuilder.App" )]
[assembly: InternalsVisibleTo( "Updater.App" )]
