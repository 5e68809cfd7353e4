// The namespaces of the generated VCL support classes; the unit translators name them in their
// using lines.
namespace D2CS { }
namespace D2CS.Vcl.Controls { }
namespace D2CS.Vcl.StdConvs { }
namespace D2CS.Vcl.Graphics { }
namespace D2CS.Vcl.Forms { }
namespace D2CS.Vcl.Windows { }
