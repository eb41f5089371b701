/*
 * Turns expression nodes of the parse tree into stack-machine instruction text, one instruction
 * per line. Each ParseNet.NodeSet row holds the node kind in column 0 and indices of words or
 * child nodes in later columns. 表达式 dispatches on the kind, and the handlers call back into it,
 * emitting operands before the call instruction that consumes them. Operators become calls to
 * class functions found through SetClassFunc. Assignment relies on static flags (isLeft,
 * isSimpleSet, isComp, InterVar and Deploy.SetValue) that handlers set and restore around
 * recursive calls, so the order of those calls matters.
 */
using System;
using n_PyByteCode;
using n_PyConfig;
using n_PyConstString;
using n_PyDeploy;
using n_PyET;
using n_PyParseNet;
using n_PyVarList;
using n_PyVarNode;
using n_PyWordList;



namespace n_PyExpression
{
	
	public static class Expression
	{
		
		
		
		/// <summary>
		/// True while an assignment target is being emitted; 终结词 and the member handlers read it to
		/// choose store forms instead of loads.
		/// </summary>
		static bool isLeft;    //判断元素是否作为左值出现
		/// <summary>
		/// Set by compound operators such as += so that the left operand's variable is loaded with
		/// a _CMP instruction; cleared once that operand is emitted.
		/// </summary>
		static bool isComp;    //判断运算符是否累加式赋值运算
		/// <summary>
		/// Kind of assignment target: 0 for a plain name, 1 when the target ends in a dot member, 2
		/// when it ends in an index.
		/// </summary>
		static int isSimpleSet;    //返回该格式是否为a.x=a.y 型格式
		/// <summary>
		/// True when the variable is the Config.linkboy_ui interface name; such variables use the
		/// _C instructions and skip the member chain.
		/// </summary>
		static bool InterVar;
		
		
		public static string 表达式(int Index)
		{
			Deploy.ExpLevel++;
			string re=null;
			string type=ParseNet.NodeSet[Index][0];
			switch(type)
			{
					//默认的语法定义
				case "@括号运算":
					re=括号运算(Index);
					break;
				case "@双目运算符":
					re=双目运算(Index);
					break;
				case "@单目运算":
					re=单目运算(Index);
					break;
				case "@函数调用":
					re=函数调用(Index);
					break;
				case "@变量":
					re=变量(Index);
					break;
				case "@列表定义":
					re=列表定义(Index);
					break;
				case "@表达式":
					// A wrapper node whose column 1 holds the index of the inner expression.
					re=表达式(int.Parse(ParseNet.NodeSet[Index][1]));
					break;
				default:
					// An unknown kind leaves re null, which adds nothing when callers append it
					// with +=.
					ET.WriteParseError(Index,"<Expression.cs表达式> 未定义的运算项: "+type);
					break;
			}
			return re;
		}
		

		/// <summary>
		/// Column 1 carries the line marker and column 2 the enclosed expression.
		/// </summary>
		static string 括号运算(int Index)
		{
			Deploy.SetCLine(ParseNet.NodeSet[Index][1]);
			return 表达式(int.Parse(ParseNet.NodeSet[Index][2]));
		}

		
		/// <summary>
		/// Column 1 is the left operand, column 2 the operator's word index and column 3 the right
		/// operand.
		/// </summary>
		static string 双目运算(int Index)
		{
			//========双目运算处理分两种情况：
			//赋值和求值
			string re="";
			Deploy.ExpLevel++;
			Deploy.SetCLine(ParseNet.NodeSet[Index][2]);
			int OperType=int.Parse(ParseNet.NodeSet[Index][2]);
			string Operator=WordList.GetWord(OperType);
			
			//先处理赋值类型的双目运算
			if(Operator=="=")
			{
				//将SetValue设置为真，这样在变量访问时将认为是赋值操作
				Deploy.SetValue = true;
				
				
				// First pass of an assignment: the right side is emitted, then the target is
				// visited with isLeft set, which records isSimpleSet; for a plain name this pass
				// already emits the store, so a = 1 gives "LOAD_CONST 1" followed by a STORE_FAST
				// or STORE_GLOBAL.
				InterVar = false;
				int index1=int.Parse(ParseNet.NodeSet[Index][3]);
				//value为赋值表达式
				re=表达式(index1);

				//赋值表达式分情况确定
				isSimpleSet = 0;

				//第一次对左值表达式的访问是为了确定赋值表达式，这个时候右值赋值表达式已经完成求解并计算出结果
				isLeft = true;
				re += 表达式(int.Parse(ParseNet.NodeSet[Index][1]));

				isLeft = false;
				// Plain names and interface variables are finished after the first pass.
				if(isSimpleSet == 0 || InterVar)
				{
					return re;

				}




				//第二次对表达式的访问才是真正对左值表达式求值的过程
				//修改SetValue 为FALSE

				Deploy.SetValue = false;
				// Second pass for a.x = v or l[i] = v: the first-pass text is replaced, and the
				// target is emitted again so that the object and key precede the value. For l[i] =
				// v this gives the load of l, GET_CLASS_FUNCTION for __setitem__, the code for i,
				// then the code for v, and finally CALL_FUNCTION 3.
				isLeft = true;
				re = 表达式(int.Parse(ParseNet.NodeSet[Index][1]));
				
				isLeft = false;
				
				//再对右值表达式求值
				index1 = int.Parse(ParseNet.NodeSet[Index][3]);
				re += 表达式(index1);
				
				//赋值顺序确定
				if(isSimpleSet == 1)	//如果左值是 bigint.a 这样的形式,实际上是在进行DICT.SetItem操作
				{
					// No LOAD_DOT was emitted for the final member, so STORE_DOT takes the object,
					// the member constant and the value.
					re += "STORE_DOT\n";
				}

				if(isSimpleSet == 2)	//如果左值是 list[10] 这样的形式,实际上是在进行__setitem__操作
				{
					// Three values follow the __setitem__ class function: object, key and value.
					re += "CALL_FUNCTION 3\n";
				}
				
				
				
				
				return re;
			}
			
			//再处理求值类型的双目运算
				isComp = false;
				bool isCompact = false;
				switch(Operator)
				{
					case "+":
						Operator = "__add__";
						break;
					case "-":
						Operator = "__sub__";
						break;
					case "**":
						Operator = "__power__";
						break;
					case "*":
						Operator = "__mul__";
						break;
					case "/":
						Operator = "__div__";
						break;
					case "//":
						Operator = "__d_div__";
						break;
					case "%":
						Operator = "__mod__";
						break;
					case "+=":
						Operator = "__inp_add__";
						isComp = true;
						
						break;
					case "-=":
						Operator = "__inp_sub__";
						isComp = true;
						break;
					
					case "**=":
						Operator = "__inp_power__";
						isComp = true;
						break;
					
					case "*=":
						Operator = "__inp_mul__";
						isComp = true;
						break;
					
					case "/=":
						Operator = "__inp_div__";
						isComp = true;
						break;
					
					case "//=":
						Operator = "__inp_d_div__";
						isComp = true;
						break;
					
					case "%=":
						Operator = "__inp_mod__";
						isComp = true;
						break;
					
					case "<":
						Operator = "__cmp_s__";
						break;
					case "<=":
						Operator = "__cmp_se__";
						break;
					case "==":
						Operator = "__cmp_e__";
						break;
					case "!=":
						Operator = "__cmp_ne__";
						break;
					case ">":
						Operator = "__cmp_l__";
						break;
					case ">=":
						Operator = "__cmp_le__";
						break;
				}
				// Keeps the compound flag locally, because isComp is cleared before the right
				// operand is emitted.
				isCompact = isComp;
				
				
				
				// The left operand is emitted while isComp is still set, so a compound operator
				// loads its target with a _CMP instruction.
				string t=表达式(int.Parse(ParseNet.NodeSet[Index][1]));
				re += t;
				
				// Cleared so that variables in the right operand use the ordinary load
				// instructions.
				isComp = false;

				re += SetClassFunc(Operator);

				t= 表达式(int.Parse(ParseNet.NodeSet[Index][3]));
				re += t;

				re += "CALL_FUNCTION 2\n";
				
				// For compound assignment the call's result is dropped with POP_TOP, and
				// Deploy.SetValue is left true.
				if(isCompact)
				{
					Deploy.SetValue = true;
					re += "POP_TOP\n";
				}

				return re;
		}
		
		/// <summary>
		/// Column 1 is the operator, column 2 the operand. A prefix parenthesis turns into a cast
		/// named "(type)". Only "-" is renamed, to __neg__; every other name goes to SetClassFunc
		/// unchanged. The operand is emitted first, then the class function, then CALL_FUNCTION 1.
		/// </summary>
		static string 单目运算(int Index)
		{
			string re="";
			Deploy.ExpLevel++;
			Deploy.SetCLine(ParseNet.NodeSet[Index][1]);
			int OperType=int.Parse(ParseNet.NodeSet[Index][1]);
			
			
			string funcname;
			
			//如果单目运算表达式前括号直接无文字，则表达式视为括号表达式中的强制类型转换
			if(ParseNet.NodeSet[OperType][0]=="@前括号运算")
			{
				int qq=int.Parse(ParseNet.NodeSet[OperType][2]);

				if(ParseNet.NodeSet[qq][0]=="@基本变量类型")
				{
					string typename=n_PyParse.Parse.GetType(Deploy.UnitName,qq);
					// A type that can't be resolved makes the whole unary expression yield null.
					if(typename==null){
						return null;
					}
					funcname="("+typename+")";
				}
				else
				{
					funcname="("+WordList.GetWord(qq)+")";

				}
			}
			else
			{
				funcname=WordList.GetWord(OperType);
			}
			
			re += 表达式(int.Parse(ParseNet.NodeSet[Index][2]));
			string re2 = funcname;
			switch(re2)
			{
				
					//减
				case "-":
					funcname = "__neg__";
					break;
					
			}
			
			re += SetClassFunc(funcname);
			re += "CALL_FUNCTION 1\n";
			
			return re;
		}

		/// <summary>
		/// Column 1 is the module index (-1 means the current unit), column 2 the name's word
		/// index, and column 3 a node listing the access chain after the base name.
		/// </summary>
		static string 变量(int Index)
		{
			Deploy.ExpLevel++;
			string re="";
			
			//读取子表达式
			int mType=int.Parse(ParseNet.NodeSet[Index][1]);
			
			int modType=int.Parse(ParseNet.NodeSet[Index][2]);
			
			int sType=int.Parse(ParseNet.NodeSet[Index][3]);
			string[] sNodeList=ParseNet.NodeSet[sType];
			
			int bPos1=1;	//动态成员字符串串计数器，之前0是一个终结词，故从1开始
			
			
			
			
			string Name=null;
			string secname=WordList.GetWord(modType);
			//如果模块号大于-1，那么目标是另一个模块的模块变量
			
			if(!(mType==-1))
			{
				Name="#."+secname;
			}
			else
			{
				Name=Deploy.UnitName+"."+secname;
			}
			//如果目标是元件名则返回 未知: 元件名
			if(!(n_PyUnitList.UnitList.GetIndex(Name)==-1))
			{
				ET.WriteParseError(Index,"元件名不能作为变量使用:"+secname);
				return "未知: 元件名";
			}
			
			//记录行
			Deploy.SetCLine(ParseNet.NodeSet[Index][2]);
			
			
			InterVar=false;
			bool isend = sNodeList.Length == 1;		//表达式是否被判为终结符
			// For the interface name, the real variable name is read from column 2 of the first
			// chain element, and that element is then treated as the end of the chain.
			if(secname+"."==Config.linkboy_ui)
			{
				
				int subindex=int.Parse(sNodeList[1]);
				//var.clearColor = 10
				modType = int.Parse(ParseNet.NodeSet[subindex][2]);;
				InterVar=true;
				isend = sNodeList.Length == 2;
			}

			re=终结词(InterVar,isend,modType,mType);
			// An interface variable returns after its terminal, so any further chain elements are
			// not emitted.
			if(InterVar)
			{
				return re;
			}


			// Each chain element after the base is a dot member or an index; only the last gets
			// isEnd, so only it can become the store target of an assignment.
			for(int ii=bPos1;ii<sNodeList.Length;ii++)
			{
				int subindex=int.Parse(sNodeList[ii]);
				
				if(ParseNet.NodeSet[subindex][0]=="@点运算")
				{
					re+=附点分量运算(ii==sNodeList.Length-1,subindex);
				}
				else
					re+=数组分量运算(ii==sNodeList.Length-1, subindex);
			}





			return re;
		}
		


		/// <summary>
		/// Elements are read from every second entry of the list node, starting at 1, so [a, b]
		/// pushes a and b and then emits BUILD_LIST 2; an absent list (-1) gives BUILD_LIST 0.
		/// </summary>
		static string 列表定义(int Index)
		{
			string re="";
			Deploy.ExpLevel++;
			Deploy.SetCLine(ParseNet.NodeSet[Index][1]);

			//读取子表达式
			int DicType=int.Parse(ParseNet.NodeSet[Index][2]);

			

			int number = 0;
			//如果存在子表达式则加入子结点
			if(DicType!=-1)
			{
				for(int ii=1;ii<ParseNet.NodeSet[DicType].Length;ii=ii+2)
				{
					int xtype = int.Parse(ParseNet.NodeSet[DicType][ii]);
					re += 表达式(xtype);
					number++;
					
				}
			}
			
			re+="BUILD_LIST "+number+"\n";



			return re;
		}
		
		
		


		

		
		/// <summary>
		/// As the last element of an assignment target, it sets isSimpleSet to 1 and omits
		/// LOAD_DOT, so the following STORE_DOT consumes the pushed values; otherwise LOAD_DOT
		/// reads the member at once.
		/// </summary>
		static string 附点分量运算(bool isEnd,int Index)
		{
			
			string re=null;
			if(isEnd && isLeft)
			{
				isSimpleSet=1;
			}

			bool i1=isLeft;
			isLeft=false;

			//===============================================
			string name=WordList.GetWord(int.Parse(ParseNet.NodeSet[Index][2]));

			int addr=34;

			re+="LOAD_CONST "+addr+"\n";
			
			//再次判断是否对类的属性赋值
			isLeft=i1;

			if(isEnd && isLeft)
			{
				
			}
			else
			{
				//正常取值
				re+="LOAD_DOT\n";
			}

			return re;
		}

		/// <summary>
		/// As the last element of an assignment target, it emits __setitem__, sets isSimpleSet to 2
		/// and leaves the call to 双目运算; otherwise it emits __getitem__ and calls it with
		/// CALL_FUNCTION 2 right after the index.
		/// </summary>
		static string 数组分量运算(bool isEnd,int Index)
		{
			string re=null;
			if(isEnd && isLeft)
			{
				re=SetClassFunc("__setitem__");

				isSimpleSet=2;
			}
			else
			{
				re=SetClassFunc("__getitem__");

			}
			
			bool i1=isLeft;
			// isLeft is cleared so that variables inside the index are loaded, not stored, and is
			// restored afterwards for the caller.
			isLeft=false;
			re += 表达式(int.Parse(ParseNet.NodeSet[Index][2]));
			isLeft=i1;

			if(isEnd && isLeft)
			{

			}
			else
			{
				re+="CALL_FUNCTION 2\n";
			}
			return re;
		}
		
		
		
		/// <summary>
		/// Emits a literal, a string or a variable access for the word at Index.
		/// </summary>
		static string 终结词(bool isInterVar,bool isEnd,int Index,int AIndex)
		{
			Deploy.ExpLevel++;
			string wd=WordList.GetWord(Index);
			if(ConstString.isValue(wd))
			{
				string ct=null;
				string cv=ConstString.GetValue(ref ct,wd,Index);

				if(ct=="bool")
				{
					return "LOAD_BOOL "+cv+"\n";
				}
				
				
				
				
				long value=long.Parse(cv);
				// Values of 65536 or more are split into two LOAD_CONST32 instructions, low part
				// first: 70000 gives 4464 (70000 % 65536) and then 1 (70000 / 65536).
				if(value>=65536)
				{
					return "LOAD_CONST32 "+value%65536+"\nLOAD_CONST32 "+value/65536+"\n";
				}
				else
				{
					return "LOAD_CONST "+cv+"\n";
				}
			}
			
			
			
			
			
			
			
			
			//字符串
			else if(wd.StartsWith("\""))
			{
				{
					//过滤字符
					int size = 0;
					int realLength = 0;
					// The literal is encoded, added to the user string table, and emitted as its
					// size followed by its address relative to #addrw0.
					string code = StringCoder.GetCode(wd,ref size,ref realLength, Index);
					
					string addr = n_PyUserString.PyUserString.Add(code);


					string re1 =
						"LOAD_STRING "+size+"\n" +
						"LOAD_STRING #addrw0+"+addr+"\n";
					return re1;
					
				}
				
				
				
			}
			else
			{
				
				
				int Addr=0;
				// Store path, taken only when the word ends an assignment target.
				if(isLeft && isEnd)
				{
					if(isInterVar)
					{
						return "STORE_GLOBAL_C #addr+"+wd+"\n";
					}
					else
					{
						
						// When CanDefineLocal and CanDefineStatic both pass, a new variable is
						// added: global if Deploy.AddMain is set, otherwise local to the current
						// function. When only CanDefineLocal passes, the existing static is
						// stored; otherwise the existing local is stored.
						if(n_PyVarList.VarList.CanDefineLocal(Deploy.FunctionIndex, wd))	//失败表示这个名字是相应的静态名
						{
							// 这种情况与LOAD的情形相反, SET不能设置静态变量.
							if(n_PyVarList.VarList.CanDefineStatic(wd))
							{
								VarNode V=new VarNode(wd,Deploy.AddMain?-1:Deploy.FunctionIndex,Index,Deploy.AddMain);
								int VarIndex=VarList.Add(V);
								Addr=V.Addr;
								if(Deploy.AddMain)
								{
									
									return "STORE_GLOBAL "+Addr+"\n";
								}
								else
								{
									return "STORE_FAST "+Addr+"\n";
								}
							}
								
							//这个名字为静态名称,那么操作对应的静态符号
							else
							{
								int VarIndex=n_PyVarList.VarList.GetStaticIndex(wd);
								Addr=n_PyVarList.VarList.Get(VarIndex).Addr;
								return "STORE_GLOBAL "+Addr+"\n";

							}
						}
						else
						{
							//获取局部变量
							int VarIndex=n_PyVarList.VarList.GetLocalIndex(Deploy.FunctionIndex,wd);
							Addr=n_PyVarList.VarList.Get(VarIndex).Addr;
							return "STORE_FAST "+Addr+"\n";
						}
					}
				}
				else
				{
					if(!isInterVar)
					{
						// Load path: the function's locals are searched first, then statics; if
						// neither has the name, a parse error is recorded and the text "null" is
						// returned.
						int VarIndex=n_PyVarList.VarList.GetLocalIndex(Deploy.FunctionIndex,wd);
						if(VarIndex==-1)//局部变量没找到
						{
							VarIndex=n_PyVarList.VarList.GetStaticIndex(wd);
							if(VarIndex==-1)
							{
								ET.WriteParseError(Index,"变量尚未初始化:"+wd);
								return "null";
							}
							Addr=n_PyVarList.VarList.Get(VarIndex).Addr;
						}
						else
						{
							Addr=n_PyVarList.VarList.Get(VarIndex).Addr;
						}
						// The left operand of a compound assignment uses the _CMP load variants.
						if(isComp)
						{
							if(n_PyVarList.VarList.Get(VarIndex).Static)
							{
								return "LOAD_GLOBAL_CMP "+Addr+"\n";
							}
							else
							{
								return "LOAD_FAST_CMP "+Addr+"\n";
							}
							
						}
						else
						{
							if(n_PyVarList.VarList.Get(VarIndex).Static)
							{
								return "LOAD_GLOBAL "+Addr+"\n";
							}
							else
							{
								return "LOAD_FAST "+Addr+"\n";
							}
						}
					}
					else
					{
						return "LOAD_GLOBAL_C #addr+"+wd+"\n";
					}
				}
			}
		}

		/// <summary>
		/// <FUNC_REF_V> ::= id <call> [<胞体>:^id] [<点运算>]
		/// </summary>
		
		static string 函数调用(int Index)
		{
			Deploy.ExpLevel++;
			string re="";
			
			//直接子函数调用
			Deploy.SetCLine(ParseNet.NodeSet[Index][2]);
			
			//读取子表达式
			int fType=int.Parse(ParseNet.NodeSet[Index][1]);
			
			
			string unitname=null;

			int fileid=-1;
			n_PyParse.Parse.GetMemberNames(Deploy.UnitName,fType,out unitname,out fileid);

			bool isClassFunc=false;
			
			string name=null;


			if(unitname.StartsWith(Deploy.UnitName+"."+Config.linkboy_ui) || unitname.StartsWith(Deploy.UnitName+"."+Config.linkboy_py))
			{
				name=unitname.Remove(0,Deploy.UnitName.Length+1);
			}
			else
			{
				if(n_PyUnitList.UnitList.isExist(unitname))
				{
					 unitname+=".__init__";
					 isClassFunc=true;
				}
				
				name=unitname.Remove(0,2);
			}


			
			bool isInterFunc=false;
			bool isPyFunc=false;
			bool isIndependentCall = false;
			
			if(name.StartsWith(Config.linkboy_ui))
			{
				
				isInterFunc=true;
				name=name.Remove(0,Config.linkboy_ui.Length);
				re+="LOAD_CONST #addr+"+name+"\n";
				
			}
			else if(name.StartsWith(Config.linkboy_py))
			{
				isInterFunc=true;
				isPyFunc=true;
				name=name.Remove(0,Config.linkboy_py.Length);
				re+="LOAD_CONST #addr+"+name+"\n";
				
			}
			else
			{
				int addr=n_PyVarList.VarList.GetStaticIndex(name);
				if(addr==-1)
					
				{
					// The name is split at its first dot into the object name and the method name.
					int dIndex=name.IndexOf(".");	//检查方法调用
					if(dIndex!=-1)
					{
						string funcname=name.Remove(0,dIndex+1);
						name=name.Remove(dIndex);

						addr=n_PyVarList.VarList.GetStaticIndex(name);
						if(addr==-1)
						{
							ET.WriteParseError(fType, "未定义的变量:" + name);
							return null;
						}
						re += "LOAD_GLOBAL " + n_PyVarList.VarList.Get(addr).Addr + "\n";
						
						re += SetClassFunc(funcname);
						isIndependentCall = true;
					}
					else
					{
						ET.WriteParseError(fType,"未定义的函数:"+name);
						return null;
					}
				}
				else
				{
					re+="LOAD_GLOBAL "+n_PyVarList.VarList.Get(addr).Addr+"\n";
				}
			}






			int ParamType=int.Parse(ParseNet.NodeSet[Index][3]);
			int ParamNumber=0;




			if(isClassFunc)
			{

				ParamNumber++;
				re+="LOAD_NONE\n";




			}

			//处理主给数据的参数
			if(!(ParamType==-1))
			{
				string[] pList=ParseNet.NodeSet[ParamType];
				// Arguments are read from every second entry, starting at 1, so a global f(a, b)
				// gives LOAD_GLOBAL with f's address, the code for a and for b, then CALL_FUNCTION
				// 2.
				for(int ii=1;ii<pList.Length;ii=ii+2)
				{
					int xtype=int.Parse(pList[ii]);
					string prerr=表达式(xtype);
					re+=prerr;
					ParamNumber++;
				}
			}

			if(isIndependentCall)
			{
				ParamNumber++;
			}

			//执行目标函数
			if(isInterFunc)
			{
				if(isPyFunc)
				{
					return re+"CALL_FUNCTION_PY "+ParamNumber+"\n";
				}
				else
				{
					return re+"CALL_FUNCTION_C "+ParamNumber+"\n";
				}
			}
			else
			{
				return re+"CALL_FUNCTION "+ParamNumber+"\n";
			}

		}
		
		/// <summary>
		/// Emits GET_CLASS_FUNCTION with the inner-function index of funcname; an unknown name
		/// records an error against node 0 and is still emitted with index -1.
		/// </summary>
		public static string SetClassFunc(string funcname)
		{
			int addr=PyInnerFunc.GetFuncIndex(funcname);
			if(addr==-1)
			{
				ET.WriteParseError(0,"<SetClassFunc>未定义的函数:"+funcname);
			}
			return "GET_CLASS_FUNCTION "+addr+"\n";
		}
		
		/// <summary>
		/// Same lookup as SetClassFunc, but it emits the GET_CLASS_FUNCTION_SAVE form.
		/// </summary>
		public static string SetClassFuncSave(string funcname)
		{
			int addr=PyInnerFunc.GetFuncIndex(funcname);
			if(addr==-1)
			{
				ET.WriteParseError(0,"<SetClassFuncSave>未定义的函数:"+funcname);
			}
			return "GET_CLASS_FUNCTION_SAVE "+addr+"\n";
		}

	}
}
