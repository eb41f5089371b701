/*
 * Walks the parse tree in ParseNet.NodeSet and emits pseudo-instructions for each function through
 * Expression.AddIns; each node is a string array whose element 0 is a tag and whose later elements
 * are child node indices or word indices stored as text. TurnToSupperASM resets shared counters
 * and lists, hands 成员列表 to Parse.DealWith as the per-member callback, then runs the optimizer.
 * 成员列表 routes units, functions, package markers and compile parameters; 函数 emits a function's
 * entry, body and exit, and 语句 dispatches each statement by tag. The handlers share static state:
 * FunctionIndex, UnitName, ChipIndex, VarLevel and ExpLevel. Loop jumps build labels from
 * ControlIndex, where -1 means there is no enclosing control statement.
 */
using System;



namespace n_Deploy
{
  public static class Deploy
  {
    /// <summary>
    /// Set to 1 in 成员列表 and stored with each label in 标号语句; nothing else in this class changes it.
    /// </summary>
    public static int VarLevel;  //用于定义函数内变量的作用范围
    public static int SenceNumber;  //用于定义函数内的变量的作用编号, 仅用于内部排错侦测

    /// <summary>
    /// Zero-based ordinal of functions in traversal order; it builds every function-scoped label
    /// and is the key into FunctionList, so FunctionList must be in that same order.
    /// </summary>
    public static int FunctionIndex;  //当前元件所在的函数的索引

    public static string UnitName;    //当前元件名称

    public static int ChipIndex = 0;  //当前正在分析的源码文件的索引

    /// <summary>
    /// Set to 1 when a function starts and to 0 before each expression statement or void
    /// expression.
    /// </summary>
    public static int ExpLevel;  //用于控制表达式求值次序


    /// <summary>
    /// The chip index is pushed to Config before parsing so members before any package marker use
    /// package 0. The label, code and call lists are cleared so a repeated run does not add to the
    /// previous run's entries. The optimizer runs only after the whole tree has produced its code.
    /// </summary>
    public static void TurnToSupperASM()
    {
      FunctionIndex = 0;
      SenceNumber = 0;
      ChipIndex = 0;

      n_Config.Config.SetChipIndex(ChipIndex);

      n_Param.Param.UserspaceOn = false;

      //清空标号列表
      n_LabelList.LabelList.Clear();

      n_FunctionCodeList.FunctionCodeList.Clear();

      n_CallList.CallList.Clear();

      // UnitName is passed by ref so Parse can update the current unit name that later statements
      // read.
      n_Parse.Parse.DealWith(ref UnitName, 成员列表);   //开始分析语法树
      n_Opti.Opti.Run();                //开始代码优化
    }

    private static void 成员列表(int Index)
    {
      VarLevel = 1;

      // Starts at 1 because element 0 is the node tag; each later element is a child node index
      // stored as text.
      for (int i = 1; i < n_ParseNet.ParseNet.NodeSet[Index].Length; i++)
      {
        int Index2 = int.Parse(n_ParseNet.ParseNet.NodeSet[Index][i]);

        if (n_ParseNet.ParseNet.NodeSet[Index2][0] == "@元件")   //如果是元件
        {
          元件(Index2);   //转到对元件进行处理
        }
        else if (n_ParseNet.ParseNet.NodeSet[Index2][0] == "@函数") //如果是函数
        {
          // The code slot is selected before 函数 emits anything, and the index is raised after it.
          // The third function therefore writes to slot 2 and gets the entry label
          // PreLabel.Function + "2".
          n_FunctionCodeList.FunctionCodeList.SetFunctionIndex(FunctionIndex);

          函数(Index2);

          FunctionIndex++;
        }
        else if (n_ParseNet.ParseNet.NodeSet[Index2][0] == "@设置当前包")  //如果是设置当前包
        {
          ChipIndex++;  //因为/包 总是显式标记, 所以直接递增
          n_Config.Config.SetChipIndex(ChipIndex);
        }
        else if(n_ParseNet.ParseNet.NodeSet[Index2][0]=="@设置编译参数")   //如果是设置编译参数
        {
          // Element 2 is the word index of the parameter name. An unknown name is reported and
          // traversal goes on. At member level only FUNCTION_USED and userspaceon/off are
          // accepted; teston/testoff are accepted only by the statement-level 设置编译参数.
          int Word = int.Parse(n_ParseNet.ParseNet.NodeSet[Index2][2]);
          string sWord = n_WordList.WordList.GetWord(Word);
          switch(sWord)
          {
            case "FUNCTION_USED":  //标记被调用的函数
              {
                // Consumed and cleared by the next 函数 call, so it marks only the function that
                // follows.
                n_Param.Param.function_used = true;
                break;
              }
            case "userspaceon":
              {
                n_Param.Param.UserspaceOn = true;
                break;
              }
            case "userspaceoff":
              {
                n_Param.Param.UserspaceOn = false;
                break;
              }
            default: n_ET.ET.WriteParseError(Word, "未知的编译参数: " + sWord); break;
          }
        }
        else
        {
        }

      }
    }

    private static void 元件(int Index)
    {
      // Passes 成员列表 back in, so members nested in a unit go through the same dispatch, and
      // VarLevel is reset to 1 again.
      n_Parse.Parse.Unit(ref UnitName, Index, 成员列表);
    }

    private static void 函数(int Index)
    {
      // Cleared here so the mark applies to this one function only.
      if (n_Param.Param.function_used)  //如果是 被调用的函数
      {
        n_Param.Param.function_used = false;
        n_FunctionList.FunctionList.Get(FunctionIndex).isUsed = true;
      }

      ExpLevel = 1;

      n_Expression.Expression.AddIns("#函数名称 " + n_Config.Config.PreLabel.Function + FunctionIndex);

      // Element 5 is the formal parameter list node, or -1 when the function has none.
      int node1 = int.Parse(n_ParseNet.ParseNet.NodeSet[Index][5]);

      if (node1 != -1)
      {

        //检查参数是否有名称冲突
        for (int i = 1; i < n_ParseNet.ParseNet.NodeSet[node1].Length; i += 2)
        {
          int node11 = int.Parse(n_ParseNet.ParseNet.NodeSet[node1][i]);   //定位到 @形参单元
          int word11 = int.Parse(n_ParseNet.ParseNet.NodeSet[node11][2]);   //提取形参名称
          string name11 = n_WordList.WordList.GetWord(word11);

          // Looks up the qualified name; for unit "A" and parameter "x" it checks "A.x".
          if (n_VarList.VarList.GetDirectStaticIndex(UnitName + "." + name11) != -1)
          {
            //如果检索到同名的全局变量, 则报错
            n_ET.ET.WriteParseError(word11, "函数形参名称无效, 已经定义了同名的全局变量: " + name11);
          }
        }
      }
      // Element 8 is the body's statement list node.
      int node = int.Parse(n_ParseNet.ParseNet.NodeSet[Index][8]);

      //如果是 接口函数 或 回调函数
      if (n_FunctionList.FunctionList.Get(FunctionIndex).InterType == "interrupt" || n_FunctionList.FunctionList.Get(FunctionIndex).InterType == "callback")
      {
        if (!n_FunctionList.FunctionList.Get(FunctionIndex).isFast)
        {
          n_Expression.Expression.AddIns("#保护现场");

          if (n_Config.Config.isProtectBaseCodeVarAtInt())
          {
            n_Expression.Expression.AddIns("#保护接口实参");
          }

          n_Expression.Expression.AddIns("设置堆栈 #" + FunctionIndex);
        }

        n_Expression.Expression.AddIns("转移形参 #" + FunctionIndex);  //转移 16位 机器的双字节形参地址
        // ControlIndex -1 marks the body as outside any loop, so a top-level break, continue or
        // start reports an error.
        语句列表(node, -1);

        // return语句 jumps to this end label in interrupt and callback functions, so every exit path
        // goes through the single restore and interrupt return below.
        n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.FunctionInterEnd + FunctionIndex);

        if (!n_FunctionList.FunctionList.Get(FunctionIndex).isFast)
        {
          if (n_Config.Config.isProtectBaseCodeVarAtInt())
          {
            n_Expression.Expression.AddIns("#恢复接口实参");
          }

          n_Expression.Expression.AddIns("#恢复现场");  //此标记实际指向 恢复现场 停止现场
        }

        n_Expression.Expression.AddIns("#中断返回");
      }
      else
      {
        语句列表(node, -1);
        n_Expression.Expression.AddIns("#返回");
      }

      n_FunctionCodeList.FunctionCodeList.AddCode(null);  //在下面的多代码表查索索引处增加一个空单元, 没有这句话索引会不吻合的
    }



    public static void 语句列表(int Index, int ControlIndex)
    {
      for (int i = 1; i < n_ParseNet.ParseNet.NodeSet[Index].Length; i++)
      {
        语句(int.Parse(n_ParseNet.ParseNet.NodeSet[Index][i]), ControlIndex);
      }
    }

    /// <summary>
    /// Element 2 holds the body list, or -1 when the braces are empty.
    /// </summary>
    public static void 复合语句(int Index, int ControlIndex)
    {
      int node1 = int.Parse(n_ParseNet.ParseNet.NodeSet[Index][2]);   //提取主体语句列表索引

      if (node1 != -1)   //如果不为空数组
      {
        语句列表(node1, ControlIndex);
      }
    }

    public static void 语句(int Index, int ControlIndex)
    {
      switch (n_ParseNet.ParseNet.NodeSet[Index][0])
      {
        case "@标号语句": 标号语句(Index); break;
        case "@表达式语句": 表达式语句(Index); break;
        case "@复合语句": 复合语句(Index, ControlIndex); break;
        case "@流程语句": 流程语句(Index, ControlIndex); break;
        case "@内嵌汇编": 内嵌汇编(Index); break;
        case "@系统标志": 系统标志(Index); break;
        case "@设置编译参数": 设置编译参数(Index); break;
        // Any tag not listed here is passed, with its ControlIndex, to ControlSence.控制语句.
        default: 控制语句(Index, ControlIndex); break;
      }
    }

    public static void 流程语句(int Index, int ControlIndex)
    {
      // Element 1 is the single child; a tag not listed below is handled as an expression that
      // must yield void.
      int node = int.Parse(n_ParseNet.ParseNet.NodeSet[Index][1]);

      switch (n_ParseNet.ParseNet.NodeSet[node][0])
      {
        case "@跳至控制": goto语句(node); break;
        case "@跳至开始控制": start语句(node, ControlIndex); break;
        case "@跳至结尾控制": continue语句(node, ControlIndex); break;
        case "@中断控制": break语句(node, ControlIndex); break;
        case "@返回控制": return语句(node); break;
        default: 无值表达式(node); break;
      }
    }

    /// <summary>
    /// continue, start and break differ only in label prefix (Continue, Head, End) plus
    /// ControlIndex; with ControlIndex 3, continue jumps to PreLabel.Continue + "3".
    /// </summary>
    private static void continue语句(int Index, int ControlIndex)
    {
      if (ControlIndex == -1)
      {
        n_ET.ET.WriteParseError(int.Parse(n_ParseNet.ParseNet.NodeSet[Index][1]), "continue语句不能独立出现");
      }

      跳转(n_Config.Config.PreLabel.Continue + ControlIndex);
    }

    private static void start语句(int Index, int ControlIndex)
    {
      if (ControlIndex == -1)
      {
        n_ET.ET.WriteParseError(int.Parse(n_ParseNet.ParseNet.NodeSet[Index][1]), "start语句不能独立出现");
      }

      跳转(n_Config.Config.PreLabel.Head + ControlIndex);
    }

    private static void break语句(int Index, int ControlIndex)
    {
      if (ControlIndex == -1)
      {
        n_ET.ET.WriteParseError(int.Parse(n_ParseNet.ParseNet.NodeSet[Index][1]), "break语句不能独立出现");
      }

      跳转(n_Config.Config.PreLabel.End + ControlIndex);
    }

    private static void goto语句(int Index)
    {
      跳转user(n_ParseNet.ParseNet.NodeSet[Index][2]);  //goto 跳转单词
    }

    private static void return语句(int Index)
    {
      //处理函数的返回值
      if (n_ParseNet.ParseNet.NodeSet[Index][2] == "-1")
      {
        if (n_FunctionList.FunctionList.Get(FunctionIndex).ReturnType != "void")
        {
          n_ET.ET.WriteParseError(int.Parse(n_ParseNet.ParseNet.NodeSet[Index][1]), "return 语句缺少返回值");
        }
      }
      else
      {
        string RetType = n_FunctionList.FunctionList.Get(FunctionIndex).ReturnType;
        if (RetType == "void")
        {
          n_ET.ET.WriteParseError(int.Parse(n_ParseNet.ParseNet.NodeSet[Index][1]), "return 语句所在的函数未定义返回值");
        }

        // A mismatched return type is reported, but the value is still evaluated and written.
        int ExpVarIndex = n_Expression.Expression.表达式(int.Parse(n_ParseNet.ParseNet.NodeSet[Index][2]));

        if (ExpVarIndex == -1)
        {
          // A failed expression returns early, without emitting any jump or #返回.
          return;
        }

        ExpVarIndex = n_Expression.Expression.读取宏变量(ExpVarIndex);  //如果返回值是 宏常量, 则进行转换

        写系统量(FunctionIndex, ExpVarIndex);  //写到与该函数对应的 寄存器变量 中以返回
      }

      // == 返回
      //如果是 中断函数, 则调转到 函数名标号之前, 便于现场恢复后 中断返回执行
      //如果是 普通函数, 则直接 返回函数
      if (n_FunctionList.FunctionList.Get(FunctionIndex).InterType == "interrupt" || n_FunctionList.FunctionList.Get(FunctionIndex).InterType == "callback")
      {
        跳转(n_Config.Config.PreLabel.FunctionInterEnd + FunctionIndex);
      }
      else
      {
        n_Expression.Expression.AddIns("#返回");
      }
    }

    /// <summary>
    /// Labels are scoped per function: label "loop" in function 2 becomes PreLabel.Label +
    /// "2_loop", so the same name in two functions does not clash. A duplicate within one function
    /// is reported and not emitted. 跳转user builds the same string, so goto targets match.
    /// </summary>
    private static void 标号语句(int Index)
    {
      string sWord = n_WordList.WordList.GetWord(int.Parse(n_ParseNet.ParseNet.NodeSet[Index][1]));

      string Label = n_Config.Config.PreLabel.Label + FunctionIndex + "_" + sWord;  //标号是变量

      if (n_LabelList.LabelList.isExist(sWord, FunctionIndex))
      {
        n_ET.ET.WriteParseError(int.Parse(n_ParseNet.ParseNet.NodeSet[Index][1]), "标号已经定义: " + sWord);
      }
      else
      {
        n_LabelNode.LabelNode LN = new n_LabelNode.LabelNode(sWord, Label, VarLevel, FunctionIndex);
        n_LabelList.LabelList.Add(LN);
        n_Expression.Expression.AddIns("#标号 " + Label);
      }
    }

    private static void 表达式语句(int Index)
    {
      int node = int.Parse(n_ParseNet.ParseNet.NodeSet[Index][1]);

      ExpLevel = 0;   //初始化表达式次序

      int ExpVarIndex = n_Expression.Expression.表达式(node);

      if (ExpVarIndex == -1)
      {
        return;
      }
      else
      {
        string Type = n_VarList.VarList.Get(ExpVarIndex).Type;
        string Name = n_VarList.VarList.Get(ExpVarIndex).Name;

        // A void result is discarded silently; any other type is reported as an unused value at
        // the variable's location.
        if (Type == "void")
        {
          return;
        }
        else
        {
          n_ET.ET.WriteParseError(n_VarList.VarList.Get(ExpVarIndex).Location, "表达式的值未被使用,类型: " + Type);
        }
      }
    }

    public static void 无值表达式(int Index)
    {
      ExpLevel = 0;   //初始化表达式次序

      int ExpVarIndex = n_Expression.Expression.表达式(Index);

      if (ExpVarIndex == -1)
      {
        return;
      }
      else
      {
        if (n_VarList.VarList.Get(ExpVarIndex).Type != "void")
        {
          n_ET.ET.WriteParseError(n_VarList.VarList.Get(ExpVarIndex).Location, "表达式返回类型: " + n_VarList.VarList.Get(ExpVarIndex).Type);
        }
      }
    }

    private static void 内嵌汇编(int Index)
    {
      int node = int.Parse(n_ParseNet.ParseNet.NodeSet[Index][2]);   //提取文字单词
      // Emits the word index as a number, not the assembly text.
      n_Expression.Expression.AddIns("#内嵌汇编 " + node);
    }

    private static void 系统标志(int Index)
    {
      int word = int.Parse(n_ParseNet.ParseNet.NodeSet[Index][2]);   //提取文字单词
      string sWord = n_WordList.WordList.GetWord(word);
      n_Expression.Expression.AddIns("#系统标志 " + sWord);
      // The flag text is both emitted and passed to Debug.Deal.
      n_CDebug.Debug.Deal(sWord);
    }

    private static void 设置编译参数(int Index)
    {
      int Word = int.Parse(n_ParseNet.ParseNet.NodeSet[Index][2]);
      string sWord = n_WordList.WordList.GetWord(Word);
      switch(sWord)
      {
        case "FUNCTION_USED":  //标记被调用的函数
          {
            n_Param.Param.function_used = true;
            break;
          }
        case "teston":
          {
            n_Param.Param.TestOn = true;
            break;
          }
        case "testoff":
          {
            n_Param.Param.TestOn = false;
            break;
          }
        default: n_ET.ET.WriteParseError(Word, "未知的编译参数: " + sWord); break;
      }
    }

    private static void 控制语句(int Index, int ControlIndex)
    {
      n_ControlSence.ControlSence.控制语句(Index, ControlIndex);
    }



    /// <summary>
    /// Resolves the return value against the function's declared type. A comma in the type marks an
    /// overloaded method; it is narrowed using the return type and written back into the VarList
    /// entry. A differing type is implicitly converted, and if that gives -1 nothing is written.
    /// </summary>
    private static void 写系统量(int FunctionIndex, int VarIndex)
    {
      //先检查类型是否匹配
      string FunType = n_FunctionList.FunctionList.Get(FunctionIndex).ReturnType;

      //提取方法变量, 便于兼容
      VarIndex = n_Expression.Expression.读取方法(VarIndex);

      if (VarIndex == -1)
      {
        return;
      }
      else
      {
        string ExpType = n_VarList.VarList.Get(VarIndex).Type;

        if (ExpType.IndexOf(',') != -1)  //如果是重载类型的方法
        {
          ExpType = n_Operation.Operation.GetDoubleVarType(ExpType, FunType);   //推算出最优变量类型
          n_VarList.VarList.Get(VarIndex).Type = ExpType;
        }

        if (FunType != ExpType)
        {
          VarIndex = n_Expression.Expression.隐式转换(FunType, VarIndex, ExpType);  //对返回表达式进行隐式转换
          if (VarIndex == -1)   //如果隐式转换失败, 则返回 值语句 为空值, 比如 char 隐式转换为 structure
          {
            return;
          }
        }

        n_Expression.Expression.AddIns("写系统量 # " + VarIndex);
      }
    }


    public static void 跳转(string Label)
    {
      n_Expression.Expression.AddIns("#跳转 " + Label);
    }

    /// <summary>
    /// Label is a word index stored as text, not a label name.
    /// </summary>
    public static void 跳转user(string Label)
    {
      int Index = int.Parse(Label);
      string sWord = n_WordList.WordList.GetWord(Index);
      n_Expression.Expression.AddIns("#跳转 " + n_Config.Config.PreLabel.Label + FunctionIndex + "_" + sWord);
    }
  }
}
