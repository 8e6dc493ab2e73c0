/*
 * Lists five languages: CSS, HTML, JavaScript, JSON and XML.
 */
using System.CodeDom.Compiler;

namespace MILAVEX.CaseDesigner.Core;

public enum InjectedLanguage
{
    CSS,
    HTML,
    JAVASCRIPT,
    JSON,
    XML
}
