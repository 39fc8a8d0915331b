/*
 * Parses a login parameter string of '#'-separated key=value pairs into an InParaModel. Blank
 * input gives null; all spaces are removed first, unknown keys are ignored, and a repeated key
 * keeps its last value. Example: "EmpCode=001#VisitNo=A 12" gives EmpCode "001" and VisitNo "A12".
 * Any exception is logged through SILogUtil and turns the result into null.
 */
using System;

namespace BRARARIO.Common
{
    public class LoginHelper
    {
       public static InParaModel GetInPara(string strPara)
        {
            if (string.IsNullOrWhiteSpace(strPara))
            {
                return null;
            }
            else
            {
                try
                {
                    
                    strPara = strPara.Replace(" ", string.Empty);

                    var segments = strPara.Split('#');
                    var model = new InParaModel();

                    foreach (var segment in segments)
                    {
                        if (string.IsNullOrWhiteSpace(segment))
                        {
                            continue;
                        }
                        // A segment without '=', such as "EmpCode", makes Split('=')[1] throw, so
                        // the whole parse returns null; text after a second '=' is dropped.
                        switch (segment.Split('=')[0])
                        {
                            case "EmpCode":
                                model.EmpCode = segment.Split('=')[1];
                                break;

                            case "DepartCode":
                                model.DepartCode = segment.Split('=')[1];
                                break;

                            case "FuctionCode":
                                model.FuctionCode = segment.Split('=')[1];
                                break;

                            case "VisitNo":
                                model.VisitNo = segment.Split('=')[1];
                                break;
                        }
                    }
                    return model;
                }
                catch (Exception ex)
                {
                    SILogUtil.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                    return null;
                }
            }
        }
    }

    
}
