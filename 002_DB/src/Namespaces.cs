// Namespaces that the game's files import (a `using` line) while the classes that stood in them are not
// in this repo: each is declared here so that the imports resolve; a missing class goes into the
// namespace that its callers name when it is written.
namespace Data
{
}

namespace Database
{
}

namespace Datas
{
}

namespace DevSettings
{
}

namespace Kingdoms.CustomeFunction
{
}

namespace Logic
{
}

namespace Mail
{
}

namespace MilitaryAffair
{
}

namespace NGUITuple
{
}

namespace NewHomeCity.DB
{
}

namespace Snapshot
{
}

namespace Server
{
}

namespace C2
{
}
